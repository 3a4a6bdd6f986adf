/*
 * Registers in Autofac one applicability checker and one installer for each of six prerequisite
 * items, each keyed by its PrerequisiteItem value. It also registers two factory delegates that
 * map an item to its checker or its installer. Installer paths are built while the module loads,
 * by joining a repository folder with the item's InstallerFileName from PrerequisiteDictionary.
 * The two MSI items get an MsiProductInstaller with an upgrade code and a product name, and the
 * other four get an ExeSetupInstaller with install, repair and remove parameters. Passing an item
 * with no keyed registration to either factory makes ResolveKeyed throw.
 */
using System;
using System.IO;

using Autofac;

using Cyviza.Common.Installation.Prerequisites;
using Cyviza.Common.Installation.Prerequisites.ApplicabilityChecks;
using Cyviza.Common.Installation.WindowsInstaller;

namespace Cyviza.Common.Installation.Autofac.Modules
{
    public class PrerequisiteRegistrationModule : Module
    {
        /// <summary>
        /// The dictionary lookups, path joins and Guid parsing in the helper methods run once here,
        /// while the module loads. Only the construction of installer objects waits until they are
        /// resolved.
        /// </summary>
        protected override void Load(ContainerBuilder builder)
        {
            registerApplicabilityCheckers(builder);

            registerBasiskomponentenInstaller(builder);
            registerVC140x86Installer(builder);
            registerVC140x64Installer(builder);
            registerHardlockSysLegacyHLDriverInstaller(builder);
            registerAccess2010DatabaseEnginex64Installer(builder);
            registerCodeMeterRuntime64Installer(builder);

            // The lambda's own context c is valid only while this delegate is being resolved. For
            // that reason it resolves IComponentContext and captures that instead, so the returned
            // delegate can still resolve later.
            builder.Register<Func<PrerequisiteItem, IProductInstaller>>(c =>
                {
                    var context = c.Resolve<IComponentContext>();
                    // The installer registrations use Autofac's default instance-per-dependency
                    // lifetime, so each call builds a new installer for the item.
                    return item => context.ResolveKeyed<IProductInstaller>(item);
                });
        }

        private void registerApplicabilityCheckers(ContainerBuilder builder)
        {
            builder.RegisterType<Access2010DatabaseEnginex64ApplicabilityChecker>().Keyed<IApplicabilityChecker>(PrerequisiteItem.AccessDatabaseEngine2010x64);
            builder.RegisterType<VC2015x64ApplicabilityChecker>().Keyed<IApplicabilityChecker>(PrerequisiteItem.VC140x64);
            builder.RegisterType<BasiskomponentenApplicabilityChecker>().Keyed<IApplicabilityChecker>(PrerequisiteItem.Basiskomponenten);
            builder.RegisterType<HardlockSysApplicabilityChecker>().Keyed<IApplicabilityChecker>(PrerequisiteItem.HardlockSysLegacyHLDriver);
            builder.RegisterType<CodeMeterRuntimeApplicabilityChecker>().Keyed<IApplicabilityChecker>(PrerequisiteItem.CodeMeterRuntime);
            // VC140x86 is paired with ApplicabilityAlwaysRequired, while each of the other five
            // items has its own checker type.
            builder.RegisterType<ApplicabilityAlwaysRequired>().Keyed<IApplicabilityChecker>(PrerequisiteItem.VC140x86);

            // This uses the same captured-context pattern as the installer factory. For example,
            // passing PrerequisiteItem.CodeMeterRuntime returns a new
            // CodeMeterRuntimeApplicabilityChecker.
            builder.Register<Func<PrerequisiteItem, IApplicabilityChecker>>(c =>
            {
                var context = c.Resolve<IComponentContext>();
                return item => context.ResolveKeyed<IApplicabilityChecker>(item);
            });
        }

        private void registerBasiskomponentenInstaller(ContainerBuilder builder)
        {
            var prerequisiteInfo = PrerequisiteDictionary.Get(PrerequisiteItem.Basiskomponenten);
            // Basiskomponenten is the only item whose setup is taken from
            // ProductDownloadRepositoryPath. The other five come from PrerequisitesRepositoryPath.
            var setupPath = Path.Combine(InstallerConsts.ProductDownloadRepositoryPath, prerequisiteInfo.InstallerFileName);
            // MsiProductName is the enum member's name, here "Basiskomponenten". new Guid throws
            // FormatException during module load if the upgrade-code string is malformed.
            var msiInfo = new MsiProductInfo { MsiUpgradeCode = new Guid(PrerequisiteUpgradeCodes.Basiskomponenten), MsiProductName = prerequisiteInfo.PrerequisiteItem.ToString(), InstallerPath = setupPath };
            
            // msiInfo is created once and captured, so every MsiProductInstaller resolved for this
            // key is constructed with the same MsiProductInfo object.
            builder.Register(c => new MsiProductInstaller(msiInfo)).Keyed<IProductInstaller>(prerequisiteInfo.PrerequisiteItem);
        }

        private void registerVC140x86Installer(ContainerBuilder builder)
        {
            var prerequisiteInfo = PrerequisiteDictionary.Get(PrerequisiteItem.VC140x86);
            var setupPath = Path.Combine(InstallerConsts.PrerequisitesRepositoryPath, prerequisiteInfo.InstallerFileName);
            
            // All four parameter values are read from the dictionary entry once and captured, so
            // each resolved ExeSetupInstaller gets the same path and argument strings.
            builder.Register(c => new ExeSetupInstaller(setupPath, prerequisiteInfo.InstallParameters, prerequisiteInfo.RepairParameters, prerequisiteInfo.RemoveParameters)).Keyed<IProductInstaller>(prerequisiteInfo.PrerequisiteItem);
        }

        private void registerVC140x64Installer(ContainerBuilder builder)
        {
            var prerequisiteInfo = PrerequisiteDictionary.Get(PrerequisiteItem.VC140x64);
            var setupPath = Path.Combine(InstallerConsts.PrerequisitesRepositoryPath, prerequisiteInfo.InstallerFileName);
            
            builder.Register(c => new ExeSetupInstaller(setupPath, prerequisiteInfo.InstallParameters, prerequisiteInfo.RepairParameters, prerequisiteInfo.RemoveParameters)).Keyed<IProductInstaller>(prerequisiteInfo.PrerequisiteItem);
        }

        private void registerHardlockSysLegacyHLDriverInstaller(ContainerBuilder builder)
        {
            var prerequisiteInfo = PrerequisiteDictionary.Get(PrerequisiteItem.HardlockSysLegacyHLDriver);
            var setupPath = Path.Combine(InstallerConsts.PrerequisitesRepositoryPath, prerequisiteInfo.InstallerFileName);
            
            builder.Register(c => new ExeSetupInstaller(setupPath, prerequisiteInfo.InstallParameters, prerequisiteInfo.RepairParameters, prerequisiteInfo.RemoveParameters)).Keyed<IProductInstaller>(prerequisiteInfo.PrerequisiteItem);
        }

        private void registerAccess2010DatabaseEnginex64Installer(ContainerBuilder builder)
        {
            var prerequisiteInfo = PrerequisiteDictionary.Get(PrerequisiteItem.AccessDatabaseEngine2010x64);
            var setupPath = Path.Combine(InstallerConsts.PrerequisitesRepositoryPath, prerequisiteInfo.InstallerFileName);
            // This builds the same kind of MsiProductInfo as the Basiskomponenten one, but it
            // takes the installer from the prerequisites repository and uses the Access engine
            // upgrade code.
            var msiInfo = new MsiProductInfo { InstallerPath = setupPath, MsiUpgradeCode = new Guid(PrerequisiteUpgradeCodes.AccessDatabaseEngine2010x64), MsiProductName = prerequisiteInfo.PrerequisiteItem.ToString() };

            builder.Register(c => new MsiProductInstaller(msiInfo)).Keyed<IProductInstaller>(prerequisiteInfo.PrerequisiteItem);
        }

        private void registerCodeMeterRuntime64Installer(ContainerBuilder builder)
        {
            var prerequisiteInfo = PrerequisiteDictionary.Get(PrerequisiteItem.CodeMeterRuntime);
            var setupPath = Path.Combine(InstallerConsts.PrerequisitesRepositoryPath, prerequisiteInfo.InstallerFileName);
            
            builder.Register(c => new ExeSetupInstaller(setupPath, prerequisiteInfo.InstallParameters, prerequisiteInfo.RepairParameters, prerequisiteInfo.RemoveParameters)).Keyed<IProductInstaller>(prerequisiteInfo.PrerequisiteItem);
        }
    }
}
