/*
 * Example host: does the platform's part and no more, on the SDK stand-in. It finds the plug-in's
 * descriptor through its [PluginProperty] attribute, creates the plug-in's role on a stand-in
 * engine, then reads commands from standard input, one a line:
 *   zone <guid> <name> <capacity> <vehicles>   store a parking zone and raise its invalidation
 *   start                                      create DorteVioPlugin and start it
 *   config <path>                              store that JSON as the role's configuration
 * At the end of input it disposes the plug-in and exits.
 */
using System.Reflection;
using Genetec.Sdk;
using Genetec.Sdk.Entities;
using Genetec.Sdk.Plugin;
using QualaZo.Plugins.DorteVio.Server;

var descriptorType = typeof(DorteVioPlugin).GetCustomAttribute<PluginPropertyAttribute>()!.DescriptorType;
var descriptor = (PluginDescriptor)Activator.CreateInstance(descriptorType)!;
Console.WriteLine($"Plug-in {descriptor.Name} ({descriptor.PluginGuid}): {descriptor.Description}");

var engine = new Engine();
var role = new Role
{
    Guid = Guid.NewGuid(),
    Name = descriptor.Name,
    SpecificConfiguration = args.Length > 0 ? File.ReadAllText(args[0]) : descriptor.SpecificDefaultConfig
};
engine.StoreEntity(role, isLocalUpdate: true);
DorteVioPlugin? plugin = null;

string? line;
while ((line = Console.ReadLine()) != null)
{
    try
    {
        switch (line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            case ["zone", var id, var name, var capacity, var vehicles]:
                var zone = new ParkingZone { Guid = Guid.Parse(id), Name = name };
                zone.Occupancy.Capacity = int.Parse(capacity);
                zone.Occupancy.Vehicles = int.Parse(vehicles);
                engine.StoreEntity(zone, isLocalUpdate: false);
                break;
            case ["start"] when plugin == null:
                plugin = new DorteVioPlugin();
                plugin.Start(engine, role.Guid);
                break;
            case ["config", var path]:
                role.SpecificConfiguration = File.ReadAllText(path);
                engine.StoreEntity(role, isLocalUpdate: false);
                break;
            case []:
                break;
            default:
                Console.WriteLine($"Cannot read the line: {line}");
                break;
        }
    }
    catch (Exception e) when (e is FormatException or OverflowException or IOException)
    {
        Console.WriteLine($"Cannot read the line: {line} ({e.Message})");
    }
}

plugin?.Dispose();
