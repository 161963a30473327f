/*
 * Contract implemented by EngineService. It offers re-raised engine events, entity lookup, report
 * queries, request sending, handler registration and a paged configuration query per entity type.
 * Initialize must be called with an engine before any other member, since EngineService reaches
 * everything through Engine. It is disposable so that its event subscriptions can be removed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Genetec.Sdk;
using Genetec.Sdk.Entities;
using Genetec.Sdk.Queries;
using Genetec.Sdk.Workflows;

namespace QualaZo.Plugins.DorteVio.Common.Services
{
    public interface IEngineService : IDisposable
    {
        event EventHandler<EventReceivedEventArgs> EventReceived;
        event EventHandler<EntitiesInvalidatedEventArgs> EntitiesInvalidated;

        IEngine Engine { get; }

        void Initialize(IEngine engine);

        Entity GetEntity(Guid id);
        IList<Entity> GetEntities(EntityType type);
        IList<TEntity> GetEntities<TEntity>(EntityType type) where TEntity : Entity;

        ReportQuery CreateReportQuery(ReportType reportType);
        /// <summary>
        /// Resolves to null when no read matches; the timeout is in milliseconds and can be at most
        /// 65535.
        /// </summary>
        Task<DataTable> RetrieveReadDataByIdAsync(Guid lprUnitId, Guid readId, DateTime readTimestamp, ushort readReportTimeoutInMilliSec);

        Task<TResponse> SendRequestAsync<TRequest, TResponse>(Guid recipientId, TRequest request);
        Task<TResponse> SendRequestAsync<TRequest, TResponse>(Guid recipientId, TRequest request, TimeSpan timeout);

        void AddRequestHandler<TRequest, TResponse>(Action<TRequest, RequestCompletion<TResponse>> handlerAction);
        void RemoveRequestHandler<TRequest, TResponse>(Action<TRequest, RequestCompletion<TResponse>> handlerAction);


        Task FillUpCacheForEntityTypeAsync(EntityType entityType);
    }
}
