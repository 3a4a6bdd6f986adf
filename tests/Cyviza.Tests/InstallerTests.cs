using System;
using System.IO;
using System.Threading.Tasks;
using Autofac;
using Cyviza.Common.Installation;
using Cyviza.Common.Installation.Prerequisites;
using Cyviza.Common.Installation.WindowsInstaller;
using Microsoft.Deployment.WindowsInstaller;
using Xunit;

namespace Cyviza.Tests
{
    /// <summary> The MSI and setup program installers, and the prerequisites' applicability checks. </summary>
    [Collection("Library")]
    public class InstallerTests
    {
        private readonly LibraryFixture _library;

        public InstallerTests(LibraryFixture library)
        {
            _library = library;
            _library.Reset();
        }

        [Fact]
        public void MsiInstallerInstallsRepairsAndRemovesAndReportsAFailure()
        {
            var msi = TestData.Msi(TestData.NewFolder(), CyvizaProductCode.WERT, "2.0.0");
            using (var container = _library.Container(ItemSource.Disabled))
            {
                // The container supplies a factory that reads an MSI file into product info, and
                // the installer is then resolved with that info passed as a typed parameter.
                var info = container.Resolve<Func<string, MsiProductInfo>>()(msi);
                var installer = container.Resolve<MsiProductInstaller>(new TypedParameter(typeof(MsiProductInfo), info));
                int started = 0, finished = 0, failed = 0;
                installer.Started += (s, e) => started++;
                installer.Finished += (s, e) => finished++;
                installer.Failed += (s, e) => failed++;

                // Install, Repair and the first Remove each raise Started and Finished. The second
                // Remove finds nothing installed, so it throws InstallerException and raises
                // Started and Failed instead. That gives 4 started, 3 finished and 1 failed.
                installer.Install();
                Assert.NotNull(InstallerHelper.GetLatestInstalledProduct(info.MsiUpgradeCode));
                installer.Repair();
                installer.Remove();
                Assert.Null(InstallerHelper.GetLatestInstalledProduct(info.MsiUpgradeCode));
                Assert.Throws<InstallerException>(() => installer.Remove());

                Assert.Equal((4, 3, 1), (started, finished, failed));
            }
        }

        [Fact]
        public async Task SetupProgramInstallerRunsTheProgramWithItsParametersAndReportsAFailedExit()
        {
            var vc = PrerequisiteDictionary.Get(PrerequisiteItem.VC140x86);
            var program = Path.Combine(InstallerConsts.PrerequisitesRepositoryPath, vc.InstallerFileName);
            Directory.CreateDirectory(InstallerConsts.PrerequisitesRepositoryPath);
            // The script appends its arguments as one line to calls.log beside itself and writes
            // 100000 zero bytes to standard output. It exits non-zero only when its first argument
            // is /uninstall.
            File.WriteAllText(program, "#!/bin/sh\necho \"$@\" >> \"$(dirname \"$0\")/calls.log\"\nhead -c 100000 /dev/zero\n[ \"$1\" != /uninstall ]\n");
            // The owner execute bit lets the file be started directly as a program.
            File.SetUnixFileMode(program, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);

            using (var container = _library.Container(ItemSource.Disabled))
            {
                var installers = container.Resolve<Func<PrerequisiteItem, IProductInstaller>>();
                var installer = installers(PrerequisiteItem.VC140x86);
                int finished = 0, failed = 0;
                installer.Finished += (s, e) => finished++;
                installer.Failed += (s, e) => failed++;
                // Install runs on a worker thread with a one-minute limit, so a call that never
                // returns ends the test with a timeout instead of hanging it.
                await Task.Run(installer.Install).WaitAsync(TimeSpan.FromMinutes(1));
                installer.Repair();
                installer.Remove();

                // No CodeMeterRuntime installer file was written to the prerequisites repository,
                // and this installer reports its Install through Failed.
                var missing = installers(PrerequisiteItem.CodeMeterRuntime);
                missing.Failed += (s, e) => failed++;
                missing.Install();

                // The log must hold the install, repair and remove parameters in call order.
                // Install and Repair finish, while Remove and the missing program fail, giving 2
                // finished and 2 failed.
                Assert.Equal(new[] { vc.InstallParameters, vc.RepairParameters, vc.RemoveParameters },
                    File.ReadAllLines(Path.Combine(InstallerConsts.PrerequisitesRepositoryPath, "calls.log")));
                Assert.Equal((2, 2), (finished, failed));
            }
        }

        [Fact]
        public void ApplicabilityCheckersAnswerFromTheLicenceData()
        {
            using (var container = _library.Container(ItemSource.Disabled))
            {
                var checkers = container.Resolve<Func<PrerequisiteItem, IApplicabilityChecker>>();
                // With no licence data the VC runtimes are required. Basiskomponenten is not
                // required, with the reason that no licences with a valid maintenance contract
                // exist, and the Access database engine is not required either.
                Assert.Equal(ComponentRequirement.Required, checkers(PrerequisiteItem.VC140x86).GetApplicability().Requirement);
                Assert.Equal(ComponentRequirement.Required, checkers(PrerequisiteItem.VC140x64).GetApplicability().Requirement);

                var basis = checkers(PrerequisiteItem.Basiskomponenten).GetApplicability();
                Assert.Equal((ComponentRequirement.NotRequired, "Es sind keine Lizenzen mit gültigem Wartungsvertrag vorhanden."), (basis.Requirement, basis.Reason));
                Assert.Equal(ComponentRequirement.NotRequired, checkers(PrerequisiteItem.AccessDatabaseEngine2010x64).GetApplicability().Requirement);
            }

            // A KANAL licence for hardlock 1234/5 is put in the repository, and a new container is
            // built so its manager reads it on Reload.
            TestData.LicenceZip(InstallerConsts.LicenceDataRepositoryPath, TestData.Licence(1234, 5, CyvizaProductCode.KANAL, new DateTime(2026, 5, 1)));
            using (var container = _library.Container(ItemSource.Disabled))
            {
                container.Resolve<Cyviza.Common.Installation.Licencing.ILicenceDataManager>().Reload();
                var checkers = container.Resolve<Func<PrerequisiteItem, IApplicabilityChecker>>();
                // With that licence present, Basiskomponenten becomes required, and the Access
                // engine is required because the 64-bit OLE DB provider for Access is not
                // installed.
                Assert.Equal(ComponentRequirement.Required, checkers(PrerequisiteItem.Basiskomponenten).GetApplicability().Requirement);
                var access = checkers(PrerequisiteItem.AccessDatabaseEngine2010x64).GetApplicability();
                Assert.Equal((ComponentRequirement.Required, "Der 64-Bit-OLE-DB-Provider für Access ist nicht installiert."), (access.Requirement, access.Reason));
            }
        }
    }
}
