/*
 * Registers the types that read MSI product information from a single file, from a folder and from
 * installed products, plus loaders for installation state and an update determinator. Two
 * string-parameterized delegates wrap MsiFileProductInfoProvider: each resolves a provider for a
 * given path and returns its result right away. ICyvizaMsiProductInfosProvider has an unkeyed
 * folder registration and two keyed ones, Cached and Installed, which are picked through a factory
 * delegate taking ProductCollectionType. The keyed providers and the two loaders are shared within
 * a lifetime scope; the remaining types are built anew on each resolve.
 */
using System;

using Autofac;

using Cyviza.Common.Installation.Licencing.LegacyHardlock;
using Cyviza.Common.Installation.Updating;
using Cyviza.Common.Installation.WindowsInstaller;

namespace Cyviza.Common.Installation.Autofac.Modules
{
    public class ProductInfoProviderRegistrationModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            registerMsiFileProductInfoProvider(builder);

            registerInstalledMsiProductInfoProvider(builder);
            
            registerParameterizedProductInfoReader(builder);
            registerParameterizedCyvizaProductInfoReader(builder);

            registerMsiProductInfosFromFolderProvider(builder);
            
            registerInstalledProductInfosProvider(builder);

            registerMsiProductInfosProviderFactory(builder);
            
            registerProductInstallationStatesByCategoryLoader(builder);
            
            registerSystemInstallationStateLoader(builder);

            registerMsiUpdateDeterminator(builder);
        }

        private void registerMsiFileProductInfoProvider(ContainerBuilder builder)
        {
            builder.RegisterType<MsiFileProductInfoProvider>();
        }

        private void registerInstalledMsiProductInfoProvider(ContainerBuilder builder)
        {
            builder.RegisterType<InstalledMsiProductInfoProvider>();
        }

        private void registerParameterizedProductInfoReader(ContainerBuilder builder)
        {
            builder.Register<Func<string, MsiProductInfo>>(c =>
            {
                var innerContext = c.Resolve<IComponentContext>();
                // The TypedParameter fills the provider's string constructor argument with path. A
                // new provider is resolved on each call, and only the MsiProductInfo it returns
                // reaches the caller.
                return path => innerContext.Resolve<MsiFileProductInfoProvider>(new TypedParameter(typeof(string), path)).GetMsiProductInfo();
            });
        }

        private void registerParameterizedCyvizaProductInfoReader(ContainerBuilder builder)
        {
            builder.Register<Func<string, CyvizaMsiProductInfo>>(c =>
                {
                    var innerContext = c.Resolve<IComponentContext>();
                    // This works the same way as the plain reader, but it calls
                    // GetCyvizaMsiProductInfo to return the richer CyvizaMsiProductInfo.
                    return path => innerContext.Resolve<MsiFileProductInfoProvider>(new TypedParameter(typeof(string), path)).GetCyvizaMsiProductInfo();
                });
        }

        private void registerMsiProductInfosFromFolderProvider(ContainerBuilder builder)
        {
            // AsSelf keeps the concrete type resolvable, which Autofac's generated Func<string,
            // Owned<MsiProductInfosFromFolderProvider>> in the updating module depends on.
            builder.RegisterType<MsiProductInfosFromFolderProvider>().AsSelf().As<ICyvizaMsiProductInfosProvider>();

            // The Cached provider always scans the fixed SetupsRepositoryPath. Its Func<string,
            // MsiFileProductInfoProvider> is generated by Autofac from the
            // MsiFileProductInfoProvider registration, with the string passed as a constructor
            // argument.
            builder.Register(c => new MsiProductInfosFromFolderProvider(InstallerConsts.SetupsRepositoryPath, c.Resolve<Func<string, MsiFileProductInfoProvider>>())).Keyed<ICyvizaMsiProductInfosProvider>(ProductCollectionType.Cached).InstancePerLifetimeScope();
        }

        private void registerInstalledProductInfosProvider(ContainerBuilder builder)
        {
            // Autofac generates the Func<Guid, InstalledMsiProductInfoProvider>, which passes the
            // Guid to the provider's constructor.
            builder.Register(c => new InstalledProductInfosProvider(c.Resolve<Func<Guid, InstalledMsiProductInfoProvider>>())).Keyed<ICyvizaMsiProductInfosProvider>(ProductCollectionType.Installed).InstancePerLifetimeScope();
        }

        private void registerMsiProductInfosProviderFactory(ContainerBuilder builder)
        {
            builder.Register<Func<ProductCollectionType, ICyvizaMsiProductInfosProvider>>(c =>
            {
                var innerContext = c.Resolve<IComponentContext>();
                // Cached and Installed are the only keys registered in this module. Any other
                // ProductCollectionType value throws here unless it is registered elsewhere.
                return (collectionType) => { return innerContext.ResolveKeyed<ICyvizaMsiProductInfosProvider>(collectionType); };
            });
        }
        
        private void registerProductInstallationStatesByCategoryLoader(ContainerBuilder builder)
        {
            builder.RegisterType<ProductInstallationStatesByCategoryLoader>().InstancePerLifetimeScope();
        }

        private void registerSystemInstallationStateLoader(ContainerBuilder builder)
        {
            builder.RegisterType<SystemInstallationStateLoader>().InstancePerLifetimeScope();
        }

        private void registerMsiUpdateDeterminator(ContainerBuilder builder)
        {
            // It is created on each resolve, because no lifetime is set.
            builder.RegisterType<CyvizaMsiUpdateDeterminator>();
        }
    }
}
