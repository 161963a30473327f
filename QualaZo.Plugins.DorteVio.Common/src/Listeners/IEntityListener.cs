/*
 * Contract for an object that loads one plugin entity of type T, exposes it and signals changes.
 */
using System;

namespace QualaZo.Plugins.DorteVio.Common.Listeners
{
    public interface IEntityListener<T> : IDisposable where T: class
    {
        void Initialize(Guid pluginGuid);

        T Entity { get; }

        event EventHandler<EventArgs> EntityUpdated;
    }
}
