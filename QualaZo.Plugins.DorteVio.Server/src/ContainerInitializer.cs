/*
 * Builds the Autofac container that wires the plugin's server services together. The logger, the
 * engine service and both entity listeners are single instances, so every mediator and the job
 * supervisor subscribe to the same listener objects that the plugin later initializes. The
 * converter, serial port service, message builder, connector, mediators and supervisor are created
 * anew for each resolve. The mediators are registered both as IMediator and as themselves, so the
 * plugin can resolve each concrete type.
 */
using Autofac;
using QualaZo.Plugins.DorteVio.Common.Business;
using QualaZo.Plugins.DorteVio.Common.Core;
using QualaZo.Plugins.DorteVio.Common.Listeners;
using QualaZo.Plugins.DorteVio.Common.Services;
using QualaZo.Plugins.DorteVio.Server.Connectivity;
using QualaZo.Plugins.DorteVio.Server.Converters;
using QualaZo.Plugins.DorteVio.Server.Jobs;
using QualaZo.Plugins.DorteVio.Server.Listeners;
using QualaZo.Plugins.DorteVio.Server.Mediators;
using QualaZo.Plugins.DorteVio.Server.Services;
using Genetec.Sdk.Diagnostics.Logging.Core;
using System;

namespace QualaZo.Plugins.DorteVio.Server
{
    public sealed class ContainerInitializer
    {
        public static IContainer Initialize(Func<Logger> getLogger)
        {
            var builder = new ContainerBuilder();

            // The delegate is invoked only when Logger is first resolved, and SingleInstance keeps
            // that first result for the container's lifetime.
            builder.Register(context => getLogger()).As<Logger>().SingleInstance();
            builder.Register(context => new LoggerWrapper(context.Resolve<Logger>())).AsSelf().SingleInstance();
            builder.RegisterType<EngineService>().As<IEngineService>().SingleInstance();
            // These must stay SingleInstance: the plugin calls Initialize on its own resolved
            // listener, and the mediators only receive events if they get that same instance.
            builder.RegisterType<PluginConfigListener>().As<IEntityListener<PluginConfig>>().SingleInstance();
            builder.RegisterType<ParkingZonesListener>().As<IEntityListener<Genetec.Sdk.Entities.ParkingZone>>().SingleInstance();
            builder.RegisterType<ParkingZoneConverter>().As<IConverter<Genetec.Sdk.Entities.ParkingZone, Business.ParkingZoneInfo>>();
            builder.RegisterType<SerialPortService>().As<ISerialPortService>();
            builder.RegisterType<LedCountDisplayMessageBuilder>().As<ILedCountDisplayMessageBuilder>();
            builder.RegisterType<LedCountDisplayConnector>().As<ILedCountDisplayConnector>();
            // No lifetime is given, so each resolve builds a new mediator, and each new mediator
            // subscribes again to the shared listener.
            builder.RegisterType<ParkingZonesMediator>().As<IMediator>().AsSelf();
            builder.RegisterType<PluginConfigMediator>().As<IMediator>().AsSelf();
            builder.RegisterType<JobManagerSupervisor>().As<IJobManagerSupervisor>();
            return builder.Build();
        }
    }
}
