/*
 * Forwards error, warning, information and debug traces to an SDK Logger. For exceptions it picks
 * the overload with or without a message, so a null message is never passed on.
 */
using System;
using Genetec.Sdk.Diagnostics.Logging.Core;

// ReSharper disable once CheckNamespace
namespace QualaZo.Plugins.DorteVio.Common.Core
{
    public class LoggerWrapper
    {
        public LoggerWrapper(Logger logger)
        {
            Logger = logger;
        }

        /// <summary>
        /// Leaves Logger null, and the base methods dereference it, so this constructor suits
        /// derived classes that override those methods.
        /// </summary>
        public LoggerWrapper()
        {
        }

        public Logger Logger { get; }

        public virtual void TraceError(Exception exception, string message = null)
        {
            if (message == null) Logger.TraceError(exception);
            else Logger.TraceError(exception, message);
        }

        public virtual void TraceWarning(Exception exception, string message = null)
        {
            if (message == null) Logger.TraceWarning(exception);
            else Logger.TraceWarning(exception, message);
        }

        public virtual void TraceWarning(string message)
        {
            Logger.TraceWarning(message);
        }

        public virtual void TraceInformation(string message)
        {
            Logger.TraceInformation(message);
        }

        public virtual void TraceDebug(string message)
        {
            Logger.TraceDebug(message);
        }

    }
}
