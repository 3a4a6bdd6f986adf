/*
 * Chooses update and self-update providers by the configured ItemSource. Dummy providers serve
 * Disabled, and folder-based providers built from UpdateSourceConfiguration.SharedFolderUrl serve
 * SharedFolder. The folder providers receive Autofac-generated factories for WcfFileTransfer and
 * for Owned readers, so each reader they create can be disposed by them along with its
 * dependencies. The unkeyed IUpdatesProvider and ISelfUpdateProvider registrations read Source on
 * each resolve and return the matching keyed, scope-shared instance. A separate factory builds a
 * CachingUpdatesProviderFromFolder for any folder path.
 */
using System;

using Autofac;
using Autofac.Features.OwnedInstances;

using Cyviza.Common.Installation.Configuration;
using Cyviza.Common.Installation.Licencing.LegacyHardlock;
using Cyviza.Common.Installation.Updating;
using Cyviza.Common.Installation.WindowsInstaller;
using Cyviza.Common.WCF;

namespace Cyviza.Common.Installation.Autofac.Modules
{
    public class UpdatingRegistrationModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            registerWcfFileTransfer(builder);

            registerUpdatesProviderDummyForItemSourceDisabled(builder);
            registerDisabledSelfUpdateProviderDummy(builder);

            registerUpdatesProviderFromFolder(builder);
            registerSelfUpdateProviderFromFolder(builder);
            registerNewUpdatesProviderFromFolderFactory(builder);

            registerUpdatesProviderFactory(builder);
            registerSelfUpdateProviderFactory(builder);
        }

        private void registerWcfFileTransfer(ContainerBuilder builder)
        {
            builder.RegisterType<WcfFileTransfer>();
        }

        private void registerUpdatesProviderDummyForItemSourceDisabled(ContainerBuilder builder)
        {
            builder.RegisterType<DisabledUpdatesProviderDummy>().Keyed<IUpdatesProvider>(ItemSource.Disabled).InstancePerLifetimeScope();
        }

        private void registerDisabledSelfUpdateProviderDummy(ContainerBuilder builder)
        {
            builder.RegisterType<DisabledSelfUpdateProviderDummy>().Keyed<ISelfUpdateProvider>(ItemSource.Disabled).InstancePerLifetimeScope();
        }

        private void registerUpdatesProviderFromFolder(ContainerBuilder builder)
        {
            // SharedFolderUrl is read only when the instance is first created in a scope, so a
            // change to the configuration is not seen until a new lifetime scope is opened.
            builder.Register(c => new CachingUpdatesProviderFromFolder(c.Resolve<UpdateSourceConfiguration>().SharedFolderUrl, c.Resolve<Func<WcfFileTransfer>>(), c.Resolve<Func<string, Owned<MsiProductInfosFromFolderProvider>>>(), c.Resolve<Func<string, Owned<MsiFileProductInfoProvider>>>(), c.Resolve<Func<string, Owned<LegacyHardlockDatasFromFolderProvider>>>())).Keyed<IUpdatesProvider>(ItemSource.SharedFolder).InstancePerLifetimeScope();
        }

        private void registerSelfUpdateProviderFromFolder(ContainerBuilder builder)
        {
            builder.Register(c => new SelfUpdateFromFolderProvider(c.Resolve<UpdateSourceConfiguration>().SharedFolderUrl, c.Resolve<Func<WcfFileTransfer>>(), c.Resolve<Func<string, Owned<MsiFileProductInfoProvider>>>())).Keyed<ISelfUpdateProvider>(ItemSource.SharedFolder).InstancePerLifetimeScope();
        }

        private void registerNewUpdatesProviderFromFolderFactory(ContainerBuilder builder)
        {
            builder.Register<Func<string, CachingUpdatesProviderFromFolder>>(c =>
            {
                var innerContext = c.Resolve<IComponentContext>();
                // Each call creates a new provider for the given path with new, outside of any
                // registration, so the container does not track or dispose it, unlike the
                // scope-shared SharedFolder instance.
                return path => new CachingUpdatesProviderFromFolder(path, innerContext.Resolve<Func<WcfFileTransfer>>(), innerContext.Resolve<Func<string, Owned<MsiProductInfosFromFolderProvider>>>(), innerContext.Resolve<Func<string, Owned<MsiFileProductInfoProvider>>>(), innerContext.Resolve<Func<string, Owned<LegacyHardlockDatasFromFolderProvider>>>());
            });
        }

        private void registerUpdatesProviderFactory(ContainerBuilder builder)
        {
            // Source selects the keyed provider. With Source set to SharedFolder this returns the
            // scope's CachingUpdatesProviderFromFolder. Cache, DefinitionFile and WebService have
            // no keyed registration in this module, so resolving with them throws.
            builder.Register(c => { return c.ResolveKeyed<IUpdatesProvider>(c.Resolve<UpdateSourceConfiguration>().Source); }).As<IUpdatesProvider>();
        }

        private void registerSelfUpdateProviderFactory(ContainerBuilder builder)
        {
            // This selects the self-update provider the same way, so Disabled yields
            // DisabledSelfUpdateProviderDummy and SharedFolder yields
            // SelfUpdateFromFolderProvider.
            builder.Register(c => { return c.ResolveKeyed<ISelfUpdateProvider>(c.Resolve<UpdateSourceConfiguration>().Source); }).As<ISelfUpdateProvider>();
        }
    }
}
