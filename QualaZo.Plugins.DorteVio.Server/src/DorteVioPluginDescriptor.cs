/*
 * Describes the plugin to the host. It supplies a localized name and description from resources,
 * the type GUID from Globals, and a default configuration that is PluginConfig.CreateDefault()
 * serialized to JSON.
 */
using QualaZo.Plugins.DorteVio.Common;
using QualaZo.Plugins.DorteVio.Common.Business;
using Genetec.Sdk.Plugin;
using Newtonsoft.Json;
using System;

namespace QualaZo.Plugins.DorteVio.Server
{
    public class DorteVioPluginDescriptor : PluginDescriptor
    {
        public override string Description
        {
            get { return Properties.Resources.STE_LABEL_PLUGINDESCRIPTION; }
        }

        public override string Name
        {
            get { return Properties.Resources.STE_TITLE_PLUGINNAME; }
        }

        public override Guid PluginGuid
        {
            get { return Globals.PluginTypeGuid; }
        }

        public override string SpecificDefaultConfig
        {
            // The default object is built and serialized again on every read of this property.
            get { return JsonConvert.SerializeObject(PluginConfig.CreateDefault()); }
        }
    }
}
