/*
 * A mediator between the plugin's listeners and its panels; disposing it unsubscribes it.
 */
using System;

namespace QualaZo.Plugins.DorteVio.Server.Mediators
{
    public interface IMediator : IDisposable
    {
    }
}
