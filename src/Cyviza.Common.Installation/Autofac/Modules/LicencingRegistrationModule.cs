/*
 * Wires the licensing services: hardlock data providers, the licence activator, one shared licence
 * data manager, persisted records of licence files seen before in a V1 and a current form, update
 * determinators, LicenceStateDeterminator, and a Func that picks a hardlock data provider by
 * ItemSource.
 */
using System;

using Autofac;

using Cyviza.Common.Autofac;
using Cyviza.Common.Installation.Licencing;
using Cyviza.Common.Installation.Licencing.LegacyHardlock;

namespace Cyviza.Common.Installation.Autofac.Modules
{
    public class LicencingRegistrationModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // Within each Owned<ZippedLegacyHardlockDataProvider> scope the same provider instance
            // is reused for that scope's dependencies.
            builder.RegisterType<ZippedLegacyHardlockDataProvider>()
                .AsSelf()
                .InstancePerOwned<ZippedLegacyHardlockDataProvider>()
                .As<IHardlockDataProvider>();

            builder.RegisterType<LegacyHardlockDatasFromFolderProvider>()
                .AsSelf()
                .As<IHardlockDatasProvider>();

            // Besides the unkeyed type registration above, this keyed one for ItemSource.Cache
            // reads from the licence data repository path, with one instance per lifetime scope.
            builder.Register(c => new LegacyHardlockDatasFromFolderProvider(InstallerConsts.LicenceDataRepositoryPath))
                .Keyed<IHardlockDatasProvider>(ItemSource.Cache)
                .InstancePerLifetimeScope();

            builder.RegisterType<LegacyLicenceDataToProgramFolderActivator>()
                .As<ILicenceActivator>();

            builder.RegisterType<LegacyHardlockLicenceDataManager>()
                .As<ILicenceDataManager>()
                .SingleInstance();

            builder.RegisterPersistingClass<LicenceFilesSeenBeforeDictionaryV1>();
            builder.RegisterPersistingClass<LicenceFilesSeenBeforeDictionary>();
            // Each version of the seen-before dictionary is persisted to its own file.
            builder.RegisterPersister<LicenceFilesSeenBeforeDictionaryV1>(InstallerConsts.LicenceFilesSeenBeforeFilePathV1);
            builder.RegisterPersister<LicenceFilesSeenBeforeDictionary>(InstallerConsts.LicenceFilesSeenBeforeFilePathV2);

            builder.RegisterType<HardlockUpdateDeterminator>();
            builder.RegisterType<ProductLicenceInfoUpdateDeterminator>();

            builder.Register(delegate (IComponentContext c)
                {
                    IComponentContext context = c.Resolve<IComponentContext>();
                    // Of the ItemSource keys only Cache is registered in this module; a key
                    // without a registration makes the Func throw.
                    return (Func<ItemSource, IHardlockDatasProvider>)(itemSource => context.ResolveKeyed<IHardlockDatasProvider>(itemSource));
                }
            );

            builder.RegisterType<LicenceStateDeterminator>();
        }
    }
}
