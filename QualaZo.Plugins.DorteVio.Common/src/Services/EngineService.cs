/*
 * Wraps an SDK engine so callers can look up entities, run reports, send and handle requests and
 * receive engine events through one object. Initialize must run first. It stores the engine and
 * subscribes to its event and entity-invalidation notifications, and the private handlers re-raise
 * these unchanged to this service's own subscribers. The async report methods turn the SDK's
 * BeginQuery/EndQuery pair into awaitable tasks. Dispose removes both subscriptions, so it also
 * needs Initialize to have run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Genetec.Sdk;
using Genetec.Sdk.Entities;
using Genetec.Sdk.Queries;
using Genetec.Sdk.Queries.LicensePlateManagement;
using Genetec.Sdk.Workflows;

namespace QualaZo.Plugins.DorteVio.Common.Services
{
    public class EngineService : IEngineService
    {
        public IEngine Engine { get; private set; }

        public event EventHandler<EventReceivedEventArgs> EventReceived;
        public event EventHandler<EntitiesInvalidatedEventArgs> EntitiesInvalidated;

        public void Initialize(IEngine engine)
        {
            Engine = engine;
            // Both subscriptions are undone in Dispose(bool). The second goes through
            // INotifyEntityInvalidated, and the explicit cast throws InvalidCastException if the
            // engine does not implement that interface.
            Engine.EventReceived += OnEventReceived;

            ((Genetec.Sdk.WeakEventManagers.INotifyEntityInvalidated)Engine).EntitiesInvalidated += OnEntitiesInvalidated;
        }

        public ReportQuery CreateReportQuery(ReportType reportType)
        {
            return Engine.ReportManager.CreateReportQuery(reportType);
        }

        public Entity GetEntity(Guid id)
        {
            return Engine.GetEntity(id);
        }

        public IList<Entity> GetEntities(EntityType type)
        {
            return Engine.GetEntities(type);
        }

        public IList<TEntity> GetEntities<TEntity>(EntityType type) where TEntity : Entity
        {
            // The as cast yields null for entities of another class, and the Where drops them. The
            // result can therefore be shorter than GetEntities(type), or empty, and a mismatch
            // never throws.
            return GetEntities(type)
                .Select(entity => entity as TEntity)
                .Where(entity => entity != null)
                .ToList();
        }

        public async Task<DataTable> RetrieveReadDataByIdAsync(Guid lprUnitId, Guid readId, DateTime readTimestamp, ushort readReportTimeoutInMilliSec)
        {
            // Returns null instead of throwing when the report manager does not hand back a
            // ReadByIdQuery. Callers must also expect null when no row is found.
            var readByIdQuery = Engine.ReportManager.CreateReportQuery(ReportType.ReadById) as ReadByIdQuery;
            if (readByIdQuery == null)
            {
                return null;
            }

            // Prepare query.
            readByIdQuery.MaximumResultCount = 1;
            readByIdQuery.ReadId = readId;
            readByIdQuery.UnitSource = lprUnitId;
            // Searches a one-second window anchored at readTimestamp and asks for only one row, so
            // the caller must pass the read's own timestamp.
            readByIdQuery.TimeRange.SetTimeRange(readTimestamp, TimeSpan.FromSeconds(1));
            // The timeout is a ushort, so it can be at most 65535 ms, about 65.5 seconds. The
            // await below wraps BeginQuery/EndQuery in a task, and ConfigureAwait(false) lets the
            // rest of the method run on any thread.
            readByIdQuery.QueryTimeout = readReportTimeoutInMilliSec;

            // Execute query.
            var queryCompletedEventArgs = await Task.Factory
                .FromAsync(readByIdQuery.BeginQuery, readByIdQuery.EndQuery, null)
                .ConfigureAwait(false);

            var data = queryCompletedEventArgs.Data;
            // A null table and a table with zero rows are both reported as null.
            if (data == null || data.Rows.Count < 1)
            {
                return null;
            }

            return data;
        }
        
        /// <summary>
        /// Runs paged EntityConfiguration queries for one entity type, including related data, and
        /// throws away the result tables. It returns silently if the query object cannot be
        /// created.
        /// </summary>
        public async Task FillUpCacheForEntityTypeAsync(EntityType entityType)
        {
            var entityConfigurationQuery = Engine.ReportManager.CreateReportQuery(ReportType.EntityConfiguration) as EntityConfigurationQuery;
            if (entityConfigurationQuery == null)
            {
                return;
            }

            entityConfigurationQuery.EntityTypeFilter.Add(entityType);
            entityConfigurationQuery.DownloadAllRelatedData = true;
            entityConfigurationQuery.PageSize = 1000;
            // Page starts at 0 because the loop increments it before each query, so the first
            // request is page 1 with up to 1000 rows.
            entityConfigurationQuery.Page = 0;

            while (true)
            {
                entityConfigurationQuery.Page += 1;

                var queryCompletedEventArgs = await Task.Factory
                    .FromAsync(entityConfigurationQuery.BeginQuery, entityConfigurationQuery.EndQuery, null)
                    .ConfigureAwait(false);

                // The loop goes on while pages are full and ends at the first page with fewer rows
                // than PageSize. For example, 2500 rows take pages 1, 2 and 3.
                if (queryCompletedEventArgs.Data.Rows.Count < entityConfigurationQuery.PageSize)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Both overloads forward to the engine's request manager; the second one also passes an
        /// explicit timeout.
        /// </summary>
        public async Task<TResponse> SendRequestAsync<TRequest, TResponse>(Guid recipientId, TRequest request)
        {
            return await Engine.RequestManager.SendRequestAsync<TRequest, TResponse>(recipientId, request).ConfigureAwait(false);
        }

        public async Task<TResponse> SendRequestAsync<TRequest, TResponse>(Guid recipientId, TRequest request, TimeSpan timeout)
        {
            return await Engine.RequestManager.SendRequestAsync<TRequest, TResponse>(recipientId, request, timeout).ConfigureAwait(false);
        }

        /// <summary>
        /// Handlers are registered by delegate, so RemoveRequestHandler needs an equal delegate,
        /// with the same method and target, to unregister one.
        /// </summary>
        public void AddRequestHandler<TRequest, TResponse>(Action<TRequest, RequestCompletion<TResponse>> handlerAction)
        {
            Engine.RequestManager.AddRequestHandler(handlerAction);
        }

        public void RemoveRequestHandler<TRequest, TResponse>(Action<TRequest, RequestCompletion<TResponse>> handlerAction)
        {
            Engine.RequestManager.RemoveRequestHandler(handlerAction);
        }

        /// <summary>
        /// Re-raises with the engine's own sender and arguments. The null-conditional call does
        /// nothing when no one has subscribed.
        /// </summary>
        private void OnEventReceived(object sender, EventReceivedEventArgs e)
        {
            EventReceived?.Invoke(sender, e);
        }

        private void OnEntitiesInvalidated(object sender, EntitiesInvalidatedEventArgs e)
        {
            EntitiesInvalidated?.Invoke(sender, e);
        }

        #region IDisposable implementation

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Unsubscribes only when disposing is true. It dereferences Engine, so Initialize must
        /// have run first.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Engine.EventReceived -= OnEventReceived;
                ((Genetec.Sdk.WeakEventManagers.INotifyEntityInvalidated)Engine).EntitiesInvalidated -= OnEntitiesInvalidated;
            }
        }

        #endregion
    }
}
