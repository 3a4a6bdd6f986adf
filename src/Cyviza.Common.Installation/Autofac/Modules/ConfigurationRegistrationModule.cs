/*
 * Registers SystemMaintenanceConfiguration with its default factory and a persister at the control
 * center configuration file path, then exposes its update source and proxy parts as services of
 * their own.
 */
using Autofac;

using Cyviza.Common.Autofac;
using Cyviza.Common.Installation.Configuration;
using Cyviza.Common.Net;

namespace Cyviza.Common.Installation.Autofac.Modules
{
    public class ConfigurationRegistrationModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterPersistingClass(SystemMaintenanceConfiguration.CreateDefaultConfiguration);
            builder.RegisterPersister<SystemMaintenanceConfiguration>(InstallerConsts.ControlCenterConfigurationFilePath);

            // Each resolve reads the property again, so consumers get the object the configuration
            // holds at that moment.
            builder.Register(delegate(IComponentContext c)
            {
                return c.Resolve<SystemMaintenanceConfiguration>().UpdateSourceConfiguration;
            }
            );

            builder.Register(delegate(IComponentContext c)
            {
                return c.Resolve<SystemMaintenanceConfiguration>().ProxyConfiguration;
            });
        }
    }
}
