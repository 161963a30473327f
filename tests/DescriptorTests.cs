/*
 * Finds the descriptor type through the PluginProperty attribute on DorteVioPlugin, as the example
 * host does, creates it and checks its name, description, GUID and default configuration.
 */
using System.Reflection;
using Genetec.Sdk.Plugin;
using Newtonsoft.Json;
using QualaZo.Plugins.DorteVio.Common;
using QualaZo.Plugins.DorteVio.Common.Business;
using QualaZo.Plugins.DorteVio.Server;

namespace QualaZo.Plugins.DorteVio.Tests;

public sealed class DescriptorTests
{
    [Fact]
    public void Descriptor_FoundThroughThePluginAttribute_DescribesThePlugin()
    {
        var type = typeof(DorteVioPlugin).GetCustomAttribute<PluginPropertyAttribute>()!.DescriptorType;
        var descriptor = (PluginDescriptor)Activator.CreateInstance(type)!;

        Assert.Equal("DorteVio", descriptor.Name);
        Assert.Contains("LED count displays", descriptor.Description);
        Assert.Equal(Globals.PluginTypeGuid, descriptor.PluginGuid);
        // The default configuration is JSON that deserializes to a PluginConfig with no panel
        // configured.
        Assert.Empty(JsonConvert.DeserializeObject<PluginConfig>(descriptor.SpecificDefaultConfig)!.PanelConfigs);
    }
}
