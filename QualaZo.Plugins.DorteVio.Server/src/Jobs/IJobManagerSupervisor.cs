/*
 * Manages job schedules, which can be refreshed on demand and released through Dispose.
 */
using System;

namespace QualaZo.Plugins.DorteVio.Server.Jobs
{
    public interface IJobManagerSupervisor : IDisposable
    {
        /// <summary>
        ///     Forces update of an existing schedules.
        /// </summary>
        void UpdateSchedules();
    }
}
