/*
 * Tests the licence data manager against three things: licence zips in the local repository, the
 * fixture's served folder as update source, and the install root. It covers listing hardlocks,
 * activating and deactivating a licence by writing its file into the product's program folder, and
 * the combined state flags. It also covers how the program-folder activator treats licence file
 * names that carry path parts. localLicence lays out the files a known local licence needs before
 * the manager reloads.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Autofac;
using Cyviza.Common.Installation;
using Cyviza.Common.Installation.Licencing;
using Cyviza.Common.Installation.Licencing.LegacyHardlock;
using Cyviza.Common.IO;
using Cyviza.Common.Persistence;
using Microsoft.Deployment.WindowsInstaller;
using Xunit;

namespace Cyviza.Tests
{
    /// <summary> The licence data manager on the local licence zips, the install folder and the update source. </summary>
    [Collection("Library")]
    public class LicenceDataTests
    {
        private readonly LibraryFixture _library;

        public LicenceDataTests(LibraryFixture library)
        {
            _library = library;
            _library.Reset();
        }

        /// <summary> A local licence zip in the repository, and its licence file's hash persisted as seen before. </summary>
        private static ProductLicenceInfo localLicence(ProductLicenceInfo licence)
        {
            TestData.LicenceZip(InstallerConsts.LicenceDataRepositoryPath, licence);
            var seenBefore = new DataContractPersister<LicenceFilesSeenBeforeDictionaryV1>(InstallerConsts.LicenceFilesSeenBeforeFilePathV1) { Instance = new LicenceFilesSeenBeforeDictionaryV1() };
            // The seen-before dictionary is keyed by the SHA1 string of a licence file's content.
            // TestData writes the LicenceFileSHA1 text as that content, so hashing its UTF-8 bytes
            // gives the key for the file in the zip.
            seenBefore.Instance[SyncChecksumGenerator.SHA1String(new MemoryStream(Encoding.UTF8.GetBytes(licence.LicenceFileSHA1)))] = licence;
            seenBefore.Save();
            // Creates the product's install directory that activation writes the licence file
            // into.
            Directory.CreateDirectory(InstallerHelper.GetProductInstallDir(licence.CyvizaProductCode));
            return licence;
        }

        [Fact]
        public void ActivatesAKnownLicenceIntoTheProgramFolderAndDeactivatesIt()
        {
            var licence = localLicence(TestData.Licence(1234, 5, CyvizaProductCode.WERT, new DateTime(2026, 5, 1)));
            // Activation is expected to place WERT's licence file in the install root's Wert
            // folder, with the LicenceFileSHA1 text as content.
            var licenceFile = Path.Combine(_library.InstallRoot, "Wert", "WERT.dll");

            using (var container = _library.Container(ItemSource.SharedFolder, _library.Served))
            {
                var manager = container.Resolve<ILicenceDataManager>();
                manager.Reload();
                Assert.Equal(licence.HardlockNumber, manager.GetHardlockDatas().Single().HardlockNumber);
                // After Reload the licence's hardlock is known, but no licence is active yet.
                Assert.Equal(LicenceState.NoneActive, manager.GetCurrentLicenceState(CyvizaProductCode.WERT));

                manager.ActivateLicence(licence.HardlockNumber, CyvizaProductCode.WERT);
                Assert.Equal(licence.LicenceFileSHA1, File.ReadAllText(licenceFile));
                Assert.Equal(licence, manager.GetActiveLicence(CyvizaProductCode.WERT));
                Assert.Equal(LicenceState.UpToDate, manager.GetCurrentLicenceState(CyvizaProductCode.WERT));

                manager.DeactivateLicence(CyvizaProductCode.WERT);
                Assert.False(File.Exists(licenceFile));
                Assert.Null(manager.GetActiveLicence(CyvizaProductCode.WERT));
            }
        }

        [Fact]
        public void LicenceStateFlagsAnExpiredLicenceTooOldForTheInstalledProductWithAnUpdateAvailable()
        {
            // The licence's maintenance end and expiry lie in the past, and it was created earlier
            // than the served WERT licence for the same hardlock. It is also older than the
            // installed WERT 2.0.0's build date, so Outdated, Expired and UpdateAvailable are all
            // expected together.
            var licence = localLicence(TestData.Licence(1234, 5, CyvizaProductCode.WERT, new DateTime(2025, 1, 1), wvEnde: 202001, ablaufDatum: 20200101));
            Installer.InstallProduct(TestData.Msi(TestData.NewFolder(), CyvizaProductCode.WERT, "2.0.0", buildDate: "2026-06-01T00:00:00"), string.Empty);

            using (var container = _library.Container(ItemSource.SharedFolder, _library.Served))
            {
                var manager = container.Resolve<ILicenceDataManager>();
                manager.Reload();
                manager.ActivateLicence(licence.HardlockNumber, CyvizaProductCode.WERT);

                Assert.Equal(LicenceState.Outdated | LicenceState.Expired | LicenceState.UpdateAvailable,
                    manager.GetCurrentLicenceState(CyvizaProductCode.WERT));
            }
        }
    
        [Fact]
        public void TheActivatorRefusesALicenceFileNameThatIsNotAPlainFileName()
        {
            var installDir = InstallerHelper.GetProductInstallDir(CyvizaProductCode.WERT);
            Directory.CreateDirectory(installDir);
            // Each name would resolve outside the product's install directory if combined with it.
            foreach (var fileName in new[] { "..", "../escaped.dll" })
            {
                var licence = TestData.Licence(1234, 5, CyvizaProductCode.WERT, new DateTime(2026, 5, 1));
                licence.LicenceFileName = fileName;
                // Each licence is zipped into its own folder, read back as hardlock data and
                // handed to the activator directly, bypassing the manager.
                var hardlockData = new ZippedLegacyHardlockDataProvider(TestData.LicenceZip(TestData.NewFolder(), licence)).GetHardlockData();

                new LegacyLicenceDataToProgramFolderActivator().ActivateLicence(hardlockData, CyvizaProductCode.WERT);
            }
            // No file may exist anywhere under the install root, so neither name wrote a licence
            // file into the product folder or beside it.
            Assert.Empty(Directory.GetFileSystemEntries(_library.InstallRoot, "*", SearchOption.AllDirectories).Where(File.Exists));
        }
    }
}
