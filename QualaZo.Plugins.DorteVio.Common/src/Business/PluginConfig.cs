/*
 * Root of the stored settings, a list of sign configurations; CreateDefault returns one whose list
 * is empty.
 */
using System.Collections.Generic;

namespace QualaZo.Plugins.DorteVio.Common.Business
{
    public sealed class PluginConfig
    {
        public PluginConfig()
        {
            PanelConfigs = new List<PanelConfig>();
        }

        public IList<PanelConfig> PanelConfigs { get; set; }

        public static PluginConfig CreateDefault()
        {
            return new PluginConfig();
        }
    }
}
