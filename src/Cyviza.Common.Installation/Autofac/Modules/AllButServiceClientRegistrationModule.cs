/*
 * Bundles eight of the installation library's Autofac modules into one, so a host registers
 * configuration, external tools, hash functions, installers, licensing, prerequisites, product
 * info and updating in a single call, leaving out the control center service client module.
 */
using Autofac;

namespace Cyviza.Common.Installation.Autofac.Modules
{
    public class AllButServiceClientRegistrationModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterModule<ConfigurationRegistrationModule>();
            builder.RegisterModule<ExternalToolsRegistrationModule>();
            builder.RegisterModule<HashFunctionsRegistrationModule>();
            builder.RegisterModule<InstallationRegistrationModule>();
            builder.RegisterModule<LicencingRegistrationModule>();
            builder.RegisterModule<PrerequisiteRegistrationModule>();
            builder.RegisterModule<ProductInfoProviderRegistrationModule>();
            builder.RegisterModule<UpdatingRegistrationModule>();

            base.Load(builder);
        }
    }
}
