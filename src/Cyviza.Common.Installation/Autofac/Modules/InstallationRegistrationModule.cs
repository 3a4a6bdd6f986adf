/*
 * Registers the MSI and EXE setup installers under their own types and as IProductInstaller; a
 * lone IProductInstaller resolve returns ExeSetupInstaller, the last registered, while an
 * enumerable resolve returns both.
 */
using Autofac;
using Cyviza.Common.Installation.WindowsInstaller;

namespace Cyviza.Common.Installation.Autofac.Modules
{
    public class InstallationRegistrationModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<MsiProductInstaller>()
                .AsSelf()
                .As<IProductInstaller>();

            builder.RegisterType<ExeSetupInstaller>()
                .AsSelf()
                .As<IProductInstaller>();
        }
    }
}
