/*
 * Keeps the plugin role's settings as a PluginConfig, deserialized from the JSON in the role's
 * SpecificConfiguration. When the role is changed from elsewhere, it reloads them and raises
 * EntityUpdated. Initialize loads before it subscribes, so Entity is set before any update can
 * arrive. Entity stays null when the role or its configuration is missing.
 */
using System;
using System.Linq;
using QualaZo.Plugins.DorteVio.Common.Business;
using QualaZo.Plugins.DorteVio.Common.Services;
using Genetec.Sdk.Entities;
using Newtonsoft.Json;

namespace QualaZo.Plugins.DorteVio.Common.Listeners
{
    public class PluginConfigListener: IEntityListener<PluginConfig>
    {
        private readonly IEngineService m_engineService;

        private Guid m_pluginGuid;

        public PluginConfigListener(IEngineService engineService)
        {
            m_engineService = engineService;
        }

        public event EventHandler<EventArgs> EntityUpdated;

        public PluginConfig Entity { get; protected set; }

        public void Initialize(Guid pluginGuid)
        {
            m_pluginGuid = pluginGuid;

            LoadPluginConfiguration();

            m_engineService.EntitiesInvalidated += EngineOnEntitiesInvalidated;
        }
        
        private void LoadPluginConfiguration()
        {
            var plugin = m_engineService.GetEntity(m_pluginGuid) as Role;
            // On a reload, this early return keeps the previous Entity rather than clearing it.
            if (plugin == null || plugin.SpecificConfiguration == null)
            {
                return;
            }

            Entity = JsonConvert.DeserializeObject<PluginConfig>(plugin.SpecificConfiguration);
        }

        private void EngineOnEntitiesInvalidated(object sender, Genetec.Sdk.EntitiesInvalidatedEventArgs entitiesInvalidatedEventArgs)
        {
            // Updates made by this process itself are ignored, so no reload or event follows them.
            if (entitiesInvalidatedEventArgs.IsLocalUpdate)
            {
                return;
            }

            // Only an invalidation that includes this plugin's own role triggers a reload.
            var plugin = entitiesInvalidatedEventArgs.Entities.FirstOrDefault(info => info.EntityGuid == m_pluginGuid);
            if (plugin == null)
            {
                return;
            }

            LoadPluginConfiguration();
            // Raised after every reload attempt, even when the old value was kept.
            EntityUpdated?.Invoke(this, EventArgs.Empty);
        }

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_engineService.EntitiesInvalidated -= EngineOnEntitiesInvalidated;
            }
        }

        #endregion
    }
}
