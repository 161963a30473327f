/*
 * Stand-in for the platform's SDK, which no registry serves: the plug-in base class the platform
 * starts, the descriptor it reads, and the logger it hands in, which writes one line to standard
 * output for each trace.
 */
using System;
using System.Linq;
using Genetec.Sdk.Diagnostics.Logging.Core;
using Genetec.Sdk.EventsArgs;

namespace Genetec.Sdk.Plugin
{
    public abstract class Plugin : IDisposable
    {
        protected IEngine Engine { get; private set; }

        protected Guid PluginGuid { get; private set; }

        protected Logger Logger { get; } = new Logger();

        /// <summary>Host side: hands in the engine and the role's GUID, then starts the plug-in.</summary>
        public void Start(IEngine engine, Guid pluginGuid)
        {
            Engine = engine;
            PluginGuid = pluginGuid;
            OnPluginStart();
        }

        /// <summary>
        /// This stub only writes the entry's name and details as an information line. The
        /// platform's base class records the entry in the role's state.
        /// </summary>
        protected void ModifyPluginState(PluginStateEntry entry)
        {
            Logger.TraceInformation($"Plugin state {entry.Name}: {entry.Details}");
        }

        protected abstract void OnPluginStart();

        protected abstract void OnQueryReceived(ReportQueryReceivedEventArgs args);

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public abstract class PluginDescriptor
    {
        public abstract string Name { get; }

        public abstract string Description { get; }

        public abstract Guid PluginGuid { get; }

        public abstract string SpecificDefaultConfig { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class PluginPropertyAttribute : Attribute
    {
        public PluginPropertyAttribute(Type descriptorType)
        {
            DescriptorType = descriptorType;
        }

        public Type DescriptorType { get; }
    }

    public class PluginStateEntry
    {
        public PluginStateEntry(string name, string details)
        {
            Name = name;
            Details = details;
        }

        public string Name { get; }

        public string Details { get; }
    }
}

namespace Genetec.Sdk.EventsArgs
{
    public class ReportQueryReceivedEventArgs : EventArgs
    {
    }
}

namespace Genetec.Sdk.Diagnostics.Logging.Core
{
    public class Logger
    {
        public void TraceError(Exception exception) => Write("Error", null, exception);

        public void TraceError(Exception exception, string message) => Write("Error", message, exception);

        public void TraceWarning(Exception exception) => Write("Warning", null, exception);

        public void TraceWarning(Exception exception, string message) => Write("Warning", message, exception);

        public void TraceWarning(string message) => Write("Warning", message, null);

        public void TraceInformation(string message) => Write("Information", message, null);

        public void TraceDebug(string message) => Write("Debug", message, null);

        private static void Write(string level, string message, Exception exception)
        {
            var text = string.Join(": ", new[] { message, exception?.Message }.Where(part => part != null));
            Console.Out.WriteLine($"[{level}] {text}");
        }
    }
}
