/*
 * Tests the shared-folder, web-service and disabled update sources, each resolved from an Autofac
 * container that the shared library fixture builds for a given item source and folder. Each test
 * places setup, licence or prerequisite files in a folder and resolves IUpdatesProvider or
 * ISelfUpdateProvider. It checks the listed versions, module numbers and prerequisites, then
 * compares the bytes received through a WcfFileTransfer with the files on disk. Tests in the
 * "Library" collection share one fixture, and xUnit does not run them in parallel.
 */
using System;
using System.IO;
using System.Linq;
using Autofac;
using Cyviza.Common.Installation;
using Cyviza.Common.Installation.Configuration;
using Cyviza.Common.Installation.Licencing;
using Cyviza.Common.Installation.Prerequisites;
using Cyviza.Common.Installation.Updating;
using Cyviza.Common.Installation.Updating.WCF;
using Cyviza.Common.WCF;
using Xunit;

namespace Cyviza.Tests
{
    /// <summary> The shared-folder and web-service update sources and the self update. </summary>
    [Collection("Library")]
    public class UpdateSourceTests
    {
        private readonly LibraryFixture _library;

        public UpdateSourceTests(LibraryFixture library)
        {
            _library = library;
            // xUnit creates a new instance of the class for each test, so the fixture is reset
            // before every test.
            _library.Reset();
        }

        /// <summary>
        /// Receives into a file named "received" in a new folder, so repeated calls never overwrite
        /// each other. The file is read only after the using block has disposed the transfer.
        /// </summary>
        private static byte[] receive(WcfFileTransfer transfer)
        {
            var file = Path.Combine(TestData.NewFolder(), "received");
            using (transfer)
            {
                transfer.LocalFile = file;
                transfer.Receive();
            }
            return File.ReadAllBytes(file);
        }

        [Fact]
        public void SharedFolderListsItsProductsLicenceDataAndPrerequisitesAndTransfersTheirFiles()
        {
            // The test expects a file at this location to be listed as the single prerequisite
            // VC140x64.
            var driver = Path.Combine(_library.Served, "Setups", "Treiber", "vc_redist.x64.exe");
            Directory.CreateDirectory(Path.GetDirectoryName(driver));
            File.WriteAllBytes(driver, new byte[] { 7, 7, 7 });

            using (var container = _library.Container(ItemSource.SharedFolder, _library.Served))
            {
                var source = container.Resolve<IUpdatesProvider>();

                // ToString(3) compares only major, minor and build, so the served folder must
                // yield exactly two products, both 2.0.0.
                Assert.Equal(new[] { "2.0.0", "2.0.0" }, source.GetProducts().Select(p => p.Version.ToString(3)));
                // The module numbers are sorted first, so the order in which the licence data is
                // listed does not matter.
                Assert.Equal(new[] { 5, 6 }, source.GetHardlockDatas().Select(h => h.HardlockNumber.HardlockModulnummer).OrderBy(n => n));
                Assert.Equal(PrerequisiteItem.VC140x64, source.GetPrerequisiteInfos().Single().PrerequisiteItem);

                Assert.Equal(File.ReadAllBytes(Path.Combine(_library.Served, "Setups", "WERT.msi")), receive(source.GetProductDownloader(CyvizaProductCode.WERT)));
                // Per this assertion, HardlockNumber(1234, 6) is served from the file
                // hl_1234_6.zip.
                Assert.Equal(File.ReadAllBytes(Path.Combine(_library.Served, "Lizenzdaten", "hl_1234_6.zip")), receive(source.GetHardlockDataDownloader(new HardlockNumber(1234, 6))));
                Assert.Equal(new byte[] { 7, 7, 7 }, receive(source.GetPrerequisiteDownloader(PrerequisiteItem.VC140x64)));
            }
            // Removed so that later tests using the served folder do not find an extra
            // prerequisite.
            File.Delete(driver);

            // An empty folder makes GetProducts throw. Assert.Throws requires the exact type
            // Exception, with "No valid files found" in its message.
            using (var container = _library.Container(ItemSource.SharedFolder, TestData.NewFolder()))
                Assert.Contains("No valid files found", Assert.Throws<Exception>(() => container.Resolve<IUpdatesProvider>().GetProducts()).Message);
        }

        [Fact]
        public void SelfUpdateComesFromTheFolderOrTheWebServiceAndNotWhenDisabled()
        {
            var folder = TestData.NewFolder();
            // A ControlCenter MSI of version 3.1.0 under Setups is what the folder offers as its
            // self update.
            var setup = TestData.Msi(Path.Combine(folder, "Setups"), CyvizaProductCode.ControlCenter, "3.1.0");

            using (var container = _library.Container(ItemSource.SharedFolder, folder))
            {
                var selfUpdate = container.Resolve<ISelfUpdateProvider>();
                Assert.Equal(new Version(3, 1, 0), selfUpdate.GetAvailableSelfVersion());
                Assert.Equal(File.ReadAllBytes(setup), receive(selfUpdate.GetSelfDownloader()));
            }

            // The web service serves from the same folder; this MSI makes it offer 3.4.5.
            var served = TestData.Msi(Path.Combine(_library.Served, "Setups"), CyvizaProductCode.ControlCenter, "3.4.5");
            using (var container = _library.Container(ItemSource.WebService))
            {
                var selfUpdate = container.Resolve<ISelfUpdateProvider>();
                Assert.Equal(new Version(3, 4, 5), selfUpdate.GetAvailableSelfVersion());
                Assert.Equal(File.ReadAllBytes(served), receive(selfUpdate.GetSelfDownloader()));
                // Deleted right after the download, so the served folder stays as it was for other
                // tests.
                File.Delete(served);
                using (var source = container.Resolve<Func<UpdateSourceConfiguration, WebServiceUpdatesProviderProxy>>()(container.Resolve<UpdateSourceConfiguration>()))
                    Assert.Equal("140-3000001", source.GetAvailableCloudContainers().Single().UniqueSerial);
                // A proxy built with a wrong password fails both validation and Connect. After its
                // Credential is replaced with the container's credential, the same proxy connects.
                var wrongPassword = new UpdateSourceConfiguration();
                wrongPassword.WebServiceCredential.UserName = UpdateServiceFixture.User;
                wrongPassword.WebServiceCredential.Password = "falsch";
                using (var source = container.Resolve<Func<UpdateSourceConfiguration, WebServiceUpdatesProviderProxy>>()(wrongPassword))
                {
                    Assert.False(source.IsValidCredential(source.Credential).Successful);
                    Assert.False(source.Connect().Successful);
                    source.Credential = container.Resolve<UpdateSourceConfiguration>().WebServiceCredential;
                    Assert.True(source.Connect().Successful);
                }
            }

            // With updates disabled, the self downloader is null and the product list is empty
            // rather than an exception.
            using (var container = _library.Container(ItemSource.Disabled))
            {
                Assert.Null(container.Resolve<ISelfUpdateProvider>().GetSelfDownloader());
                Assert.Empty(container.Resolve<IUpdatesProvider>().GetProducts());
            }
        }
    }
}
