/*
 * Stand-in for the platform's SDK, which no registry serves: the engine the plug-in talks to. It
 * holds entities and licence plate reads in memory, answers report queries and requests from
 * them, and relays events. The host (the example or a test) stores entities, raises events and
 * adds reads through its public host-side calls.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Genetec.Sdk.Entities;
using Genetec.Sdk.Queries;
using Genetec.Sdk.Queries.LicensePlateManagement;
using Genetec.Sdk.WeakEventManagers;
using Genetec.Sdk.Workflows;

namespace Genetec.Sdk
{
    public enum EntityType
    {
        Role,
        ParkingZone,
    }

    public enum ReportType
    {
        ReadById,
        EntityConfiguration,
    }

    public class EventReceivedEventArgs : EventArgs
    {
    }

    public class EntityUpdateInfo
    {
        public EntityUpdateInfo(Guid entityGuid, EntityType entityType)
        {
            EntityGuid = entityGuid;
            EntityType = entityType;
        }

        public Guid EntityGuid { get; }

        public EntityType EntityType { get; }
    }

    public class EntitiesInvalidatedEventArgs : EventArgs
    {
        public EntitiesInvalidatedEventArgs(bool isLocalUpdate, IList<EntityUpdateInfo> entities)
        {
            IsLocalUpdate = isLocalUpdate;
            Entities = entities;
        }

        public bool IsLocalUpdate { get; }

        public IList<EntityUpdateInfo> Entities { get; }
    }

    public interface IEngine
    {
        event EventHandler<EventReceivedEventArgs> EventReceived;

        ReportManager ReportManager { get; }

        RequestManager RequestManager { get; }

        Entity GetEntity(Guid entityGuid);

        IList<Entity> GetEntities(EntityType entityType);
    }

    public class Engine : IEngine, INotifyEntityInvalidated
    {
        private readonly ConcurrentDictionary<Guid, Entity> m_entities = new ConcurrentDictionary<Guid, Entity>();
        private readonly ConcurrentDictionary<Guid, bool> m_cached = new ConcurrentDictionary<Guid, bool>();

        public Engine()
        {
            ReportManager = new ReportManager(this);
        }

        public event EventHandler<EventReceivedEventArgs> EventReceived;

        public event EventHandler<EntitiesInvalidatedEventArgs> EntitiesInvalidated;

        public ReportManager ReportManager { get; }

        public RequestManager RequestManager { get; } = new RequestManager();

        internal IEnumerable<Entity> Entities => m_entities.Values;

        internal ConcurrentQueue<(Guid UnitGuid, Guid ReadGuid, DateTime Timestamp, string Plate)> Reads { get; } =
            new ConcurrentQueue<(Guid, Guid, DateTime, string)>();

        /// <summary>
        /// Only the in-memory store is looked at here, so an entity never stored gives null. The
        /// platform's engine can instead fetch an entity that is missing from its cache from the
        /// server.
        /// </summary>
        public Entity GetEntity(Guid entityGuid)
        {
            return m_entities.TryGetValue(entityGuid, out var entity) ? entity : null;
        }

        public IList<Entity> GetEntities(EntityType entityType)
        {
            return m_entities.Values.Where(entity => entity.EntityType == entityType).ToList();
        }

        /// <summary>Host side: stores or replaces the entity and raises its invalidation.</summary>
        public void StoreEntity(Entity entity, bool isLocalUpdate)
        {
            m_entities[entity.Guid] = entity;
            EntitiesInvalidated?.Invoke(this, new EntitiesInvalidatedEventArgs(isLocalUpdate,
                new[] { new EntityUpdateInfo(entity.Guid, entity.EntityType) }));
        }

        /// <summary>Host side: raises an engine event.</summary>
        public void RaiseEvent(EventReceivedEventArgs args)
        {
            EventReceived?.Invoke(this, args);
        }

        /// <summary>Host side: records a licence plate read made by a unit.</summary>
        public void AddLicensePlateRead(Guid unitGuid, Guid readGuid, DateTime timestamp, string plate)
        {
            Reads.Enqueue((unitGuid, readGuid, timestamp, plate));
        }

        /// <summary>Host side: whether a configuration query with related data has loaded the entity.</summary>
        public bool IsCached(Guid entityGuid)
        {
            return m_cached.ContainsKey(entityGuid);
        }

        internal void Cache(Guid entityGuid)
        {
            m_cached[entityGuid] = true;
        }
    }

    public class ReportManager
    {
        private readonly Engine m_engine;

        internal ReportManager(Engine engine)
        {
            m_engine = engine;
        }

        public ReportQuery CreateReportQuery(ReportType reportType)
        {
            return reportType == ReportType.ReadById
                ? (ReportQuery)new ReadByIdQuery(m_engine)
                : new EntityConfigurationQuery(m_engine);
        }
    }

    public class RequestManager
    {
        private readonly ConcurrentDictionary<(Type, Type), Delegate> m_handlers = new ConcurrentDictionary<(Type, Type), Delegate>();

        public void AddRequestHandler<TRequest, TResponse>(Action<TRequest, RequestCompletion<TResponse>> handler)
        {
            m_handlers[(typeof(TRequest), typeof(TResponse))] = handler;
        }

        public void RemoveRequestHandler<TRequest, TResponse>(Action<TRequest, RequestCompletion<TResponse>> handler)
        {
            var key = (typeof(TRequest), typeof(TResponse));
            if (m_handlers.TryGetValue(key, out var registered) && registered.Equals(handler))
            {
                m_handlers.TryRemove(key, out _);
            }
        }

        /// <summary>Every request goes to the handler registered in this process, whatever the recipient.</summary>
        public Task<TResponse> SendRequestAsync<TRequest, TResponse>(Guid recipientId, TRequest request)
        {
            if (!m_handlers.TryGetValue((typeof(TRequest), typeof(TResponse)), out var handler))
            {
                return Task.FromException<TResponse>(new InvalidOperationException($"No handler for {typeof(TRequest).Name}."));
            }

            var completion = new RequestCompletion<TResponse>();
            ((Action<TRequest, RequestCompletion<TResponse>>)handler)(request, completion);
            return completion.Response;
        }

        public async Task<TResponse> SendRequestAsync<TRequest, TResponse>(Guid recipientId, TRequest request, TimeSpan timeout)
        {
            var response = SendRequestAsync<TRequest, TResponse>(recipientId, request);
            if (await Task.WhenAny(response, Task.Delay(timeout)).ConfigureAwait(false) != response)
            {
                throw new TimeoutException($"No response to {typeof(TRequest).Name} within {timeout}.");
            }

            return await response.ConfigureAwait(false);
        }
    }
}

namespace Genetec.Sdk.WeakEventManagers
{
    public interface INotifyEntityInvalidated
    {
        event EventHandler<EntitiesInvalidatedEventArgs> EntitiesInvalidated;
    }
}

namespace Genetec.Sdk.Workflows
{
    public class RequestCompletion<TResponse>
    {
        private readonly TaskCompletionSource<TResponse> m_response =
            new TaskCompletionSource<TResponse>(TaskCreationOptions.RunContinuationsAsynchronously);

        internal Task<TResponse> Response => m_response.Task;

        public void SetResponse(TResponse response)
        {
            m_response.TrySetResult(response);
        }
    }
}
