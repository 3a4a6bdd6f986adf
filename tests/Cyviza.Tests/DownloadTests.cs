/*
 * Each test prepares its own folder below the fixture's Root, runs the Downloader once against it
 * and checks the exit code, the console output and the files left behind, taking the expected
 * bytes from the fixture's Served folder and CloudCredential.
 */
using System;
using System.IO;
using Cyviza.Common.Installation;
using Xunit;

namespace Cyviza.Tests
{
    /// <summary> The Downloader's downloads and its errors, run as a process against the update web service stand-in. </summary>
    public class DownloadTests : IClassFixture<UpdateServiceFixture>
    {
        private readonly UpdateServiceFixture _service;

        public DownloadTests(UpdateServiceFixture service)
        {
            _service = service;
        }

        [Fact]
        public void DownloadsEveryProgramAndSkipsASetupThatIsNotOlder()
        {
            var target = Path.Combine(_service.Root, "programs");
            var setups = Path.Combine(target, InstallerConsts.SetupsFolderName);
            var olderWert = TestData.Msi(setups, CyvizaProductCode.WERT, "1.5.0");
            // The bytes are read before the run, so the comparison afterwards shows that the local
            // 3.0.0 setup was left untouched.
            var newerWertwass = File.ReadAllBytes(TestData.Msi(setups, CyvizaProductCode.WERTWASS, "3.0.0"));

            var (exitCode, output) = _service.RunDownloader(target);

            Assert.True(exitCode == 0, output);
            // The local 1.5.0 WERT setup must have been overwritten in place with the served
            // WERT.msi; the message expected below shows that the served WERTWASS is 2.0.0, so the
            // local 3.0.0 counts as current.
            Assert.Equal(File.ReadAllBytes(Path.Combine(_service.Served, "Setups", "WERT.msi")), File.ReadAllBytes(olderWert));
            Assert.Equal(newerWertwass, File.ReadAllBytes(Path.Combine(setups, "WERTWASS.msi")));
            Assert.Contains("Programm WERTWASS 2.0.0 lokal bereits aktuell.", output);
            Assert.Contains("100% heruntergeladen.", output);
            Assert.Contains("Downloads beendet.", output);
        }
    
        [Fact]
        public void DownloadsEveryLicenceZipAndSkipsOneThatIsNotOlder()
        {
            var licenceData = Path.Combine(_service.Root, "licences", InstallerConsts.LicenceDataFolderName);
            // The two local zips, for hardlocks 1234-5 and 1234-6, differ only in the date given
            // to TestData.Licence; the first is expected to be replaced by the served
            // hl_1234_5.zip and the second to stay.
            var olderZip = TestData.LicenceZip(licenceData, TestData.Licence(1234, 5, CyvizaProductCode.WERT, new DateTime(2025, 1, 1)));
            var newerZip = File.ReadAllBytes(TestData.LicenceZip(licenceData, TestData.Licence(1234, 6, CyvizaProductCode.WERT, new DateTime(2027, 1, 1))));

            // The target is the parent of the licence data folder, because the Downloader writes
            // licences into LicenceDataFolderName below the target.
            var (exitCode, output) = _service.RunDownloader(Path.GetDirectoryName(licenceData));

            Assert.True(exitCode == 0, output);
            Assert.Equal(File.ReadAllBytes(Path.Combine(_service.Served, "Lizenzdaten", "hl_1234_5.zip")), File.ReadAllBytes(olderZip));
            Assert.Equal(newerZip, File.ReadAllBytes(Path.Combine(licenceData, "hl_1234_6.zip")));
            Assert.Contains("Lizenzdatei hl_1234_6.zip ist lokal bereits aktuell.", output);
        }

        [Fact]
        public void EmptiesAndRefillsTheCloudLicenceFolder()
        {
            var target = Path.Combine(_service.Root, "cloud");
            var cloud = Path.Combine(target, InstallerConsts.LicenceDataFolderName, "CmCloud");
            Directory.CreateDirectory(cloud);
            // A file the service does not serve shows whether the CmCloud folder is emptied before
            // it is refilled.
            File.WriteAllText(Path.Combine(cloud, "stale.txt"), "old");

            var (exitCode, output) = _service.RunDownloader(target);

            Assert.True(exitCode == 0, output);
            Assert.False(File.Exists(Path.Combine(cloud, "stale.txt")));
            // The credential lands in a folder named Kundennummer_Modulnummer, the same layout
            // FolderService reads on the serving side.
            Assert.Equal(File.ReadAllBytes(_service.CloudCredential), File.ReadAllBytes(Path.Combine(cloud, "1234_5", "140-3000001_credentials.zip")));
        }

        [Fact]
        public void AWrongPasswordEndsWithErrorDuringDownload()
        {
            // The second argument replaces the password, so the service rejects the credentials
            // and the Downloader ends with exit code 6.
            var (exitCode, output) = _service.RunDownloader(Path.Combine(_service.Root, "wrong"), "falsch");

            Assert.Equal(6, exitCode);
            Assert.Contains("Fehlerhafte Zugangsdaten", output);
        }

        [Fact]
        public void ATargetThatCannotBeCreatedEndsWithCannotCreateDownloadFolder()
        {
            // A regular file in the path makes the target folder impossible to create, which the
            // Downloader reports with exit code 13.
            var file = Path.Combine(_service.Root, "a-file");
            File.WriteAllText(file, "not a folder");

            var (exitCode, _) = _service.RunDownloader(Path.Combine(file, "target"));

            Assert.Equal(13, exitCode);
        }
    }
}
