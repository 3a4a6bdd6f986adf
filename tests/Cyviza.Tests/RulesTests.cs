/*
 * Tests the small rules beneath licence handling and file transfer without the container or
 * fixture. They cover parsing hardlock numbers, maintenance and licence expiry dates, and which
 * hardlock data and licence infos count as updates. They also cover licence info equality by file
 * hash, filling null strings, transfer time estimates and the error for a missing licence zip.
 * Each test builds its inputs directly, using TestData only for licence objects and zips.
 */
using System;
using System.IO;
using System.Linq;
using Cyviza.Common.Extensions;
using Cyviza.Common.Installation;
using Cyviza.Common.Installation.Licencing;
using Cyviza.Common.Installation.Licencing.LegacyHardlock;
using Cyviza.Common.IO;
using Xunit;

namespace Cyviza.Tests
{
    /// <summary> The rules the licence data and the file transfer rest on. </summary>
    public class RulesTests
    {
        [Fact]
        public void HardlockNumberParserReadsEachSeparatorAndTheSubCodeAndRefusesBadStrings()
        {
            // Either '/' or '.' separates the customer number, the module number and an optional
            // sub-code, and ToString writes 1234/5.2 back in that form.
            Assert.Equal(new HardlockNumber(1234, 5), HardlockNumberParser.Parse("1234/5"));
            Assert.Equal(new HardlockNumber(1234, 5, 2), HardlockNumberParser.Parse("1234.5.2"));
            Assert.Equal("1234/5.2", HardlockNumberParser.Parse("1234/5.2").ToString());

            // Blank input, a single part and four parts raise ArgumentException, while a
            // non-numeric part raises FormatException.
            Assert.Throws<ArgumentException>(() => HardlockNumberParser.Parse(" "));
            Assert.Throws<ArgumentException>(() => HardlockNumberParser.Parse("1234"));
            Assert.Throws<ArgumentException>(() => HardlockNumberParser.Parse("1/2/3/4"));
            Assert.Throws<FormatException>(() => HardlockNumberParser.Parse("abc/5"));
        }

        [Fact]
        public void AProductCanBeInstalledUpToThirtyDaysAfterTheMaintenanceEndUnlessTheLicenceExpires()
        {
            // WVEnde 202601 is a year and month, and the maintenance expiry is the last second of
            // that month. With no AblaufDatum set, the licence expiry is DateTime.MaxValue.
            var licence = new ProductLicenceInfo { WVEnde = 202601 };
            Assert.Equal(new DateTime(2026, 1, 31, 23, 59, 59), licence.WVExpirationDate);
            Assert.Equal(DateTime.MaxValue, licence.LicenceExpirationDate);
            // Thirty days after the end of January maintenance falls on March 2, so installing is
            // still allowed on March 1 but refused on March 3.
            Assert.True(LicenceExpirationChecker.CanInstallProduct(new DateTime(2026, 3, 1), licence.WVExpirationDate, licence.LicenceExpirationDate));
            Assert.False(LicenceExpirationChecker.CanInstallProduct(new DateTime(2026, 3, 3), licence.WVExpirationDate, licence.LicenceExpirationDate));
            Assert.True(LicenceExpirationChecker.CanRunProduct(licence.LicenceExpirationDate));

            // AblaufDatum is read as yyyymmdd. From that day on the product may neither be
            // installed, even with maintenance running far beyond it, nor run.
            licence.AblaufDatum = 20260315;
            Assert.Equal(new DateTime(2026, 3, 15), licence.LicenceExpirationDate);
            Assert.True(LicenceExpirationChecker.CanInstallProduct(new DateTime(2026, 3, 14), licence.WVExpirationDate, licence.LicenceExpirationDate));
            Assert.False(LicenceExpirationChecker.CanInstallProduct(new DateTime(2026, 3, 15), new DateTime(2099, 1, 1), licence.LicenceExpirationDate));
            Assert.False(LicenceExpirationChecker.CanRunProduct(licence.LicenceExpirationDate));
        }

        [Fact]
        public void UpdatesAreNewerLicenceDataForTheSameHardlockAndProduct()
        {
            // For hardlock data, data over nothing is an update, and nothing over data is not. A
            // different module or the same creation is not an update either.
            var hardlocks = new HardlockUpdateDeterminator();
            HardlockData hardlock(int modul, int year) => new ZippedLegacyHardlockDataProvider(TestData.LicenceZip(TestData.NewFolder(),
                TestData.Licence(1234, modul, CyvizaProductCode.WERT, new DateTime(year, 1, 1)))).GetHardlockData();
            Assert.True(hardlocks.IsUpdate(null, hardlock(5, 2026)));
            Assert.False(hardlocks.IsUpdate(hardlock(5, 2026), null));
            Assert.False(hardlocks.IsUpdate(hardlock(5, 2025), hardlock(6, 2026)));
            Assert.False(hardlocks.IsUpdate(hardlock(5, 2026), hardlock(5, 2026)));
            // With current modules 5 and 6, the newer module 5 and the unseen module 7 are
            // updates, but module 6 with the same creation is not.
            Assert.Equal(new[] { 5, 7 }, hardlocks.GetUpdates(new[] { hardlock(5, 2025), hardlock(6, 2026) },
                new[] { hardlock(5, 2026), hardlock(6, 2026), hardlock(7, 2020) }).Select(h => h.HardlockNumber.HardlockModulnummer).OrderBy(m => m));

            // For licence infos, unlike hardlock data, a null current is not an update, and a
            // newer licence counts only if hardlock and product both match.
            var licences = new ProductLicenceInfoUpdateDeterminator();
            var current = TestData.Licence(1234, 5, CyvizaProductCode.WERT, new DateTime(2025, 1, 1));
            var newer = TestData.Licence(1234, 5, CyvizaProductCode.WERT, new DateTime(2026, 1, 1));
            Assert.True(licences.IsUpdate(current, newer));
            Assert.False(licences.IsUpdate(newer, current));
            Assert.False(licences.IsUpdate(null, newer));
            Assert.False(licences.IsUpdate(current, TestData.Licence(1234, 6, CyvizaProductCode.WERT, new DateTime(2026, 1, 1))));
            Assert.False(licences.IsUpdate(current, TestData.Licence(1234, 5, CyvizaProductCode.SUMLIN, new DateTime(2026, 1, 1))));
            // Only the newer WERT 1234/5 qualifies. The SUMLIN candidate has no current licence
            // for its product, and the 1234/6 current has no candidate.
            Assert.Equal(new[] { newer }, licences.GetUpdates(new[] { TestData.Licence(1234, 6, CyvizaProductCode.WERT, new DateTime(2027, 1, 1)), current },
                new[] { newer, TestData.Licence(1234, 5, CyvizaProductCode.SUMLIN, new DateTime(2026, 1, 1)) }));
        }

        [Fact]
        public void LicenceInfosOfTheSameLicenceFileAreOneWhateverTheCaseOfTheirHash()
        {
            var licence = TestData.Licence(1234, 5, CyvizaProductCode.WERT, new DateTime(2026, 1, 1));
            var sameFile = TestData.Licence(1234, 5, CyvizaProductCode.WERT, new DateTime(2026, 1, 1));
            // Only the case of the hash differs, and the two infos still compare equal, so
            // Distinct keeps one.
            sameFile.LicenceFileSHA1 = licence.LicenceFileSHA1.ToLowerInvariant();
            Assert.Single(new[] { licence, sameFile }.Distinct());
        }

        private class Settings
        {
            public string Name { get; set; }
        }

        [Fact]
        public void NullToDefaultFillsAStringWithoutDefaultValue()
        {
            var settings = new Settings();
            // Name starts null and declares no default, and NullToDefaultRecursive sets it to an
            // empty string.
            settings.NullToDefaultRecursive();
            Assert.Equal(string.Empty, settings.Name);
        }

        [Fact]
        public void TimeRemainingIsUnknownUntilAConsideredChunkTransferedData()
        {
            // 100 bytes in total, with the estimate taken over the last two chunks; before any
            // chunk both values are at their maximum.
            var stats = new TransferStats(100, new TransferParameters { NoChunksToConsider = 2 });
            Assert.Equal((TimeSpan.MaxValue, DateTime.MaxValue), (stats.TimeRemaining, stats.TransferCompleteDate));
            // A chunk that moved zero bytes gives no rate, so the remaining time stays unknown.
            stats.AddChunk(0, TimeSpan.FromSeconds(1));
            Assert.Equal(TimeSpan.MaxValue, stats.TimeRemaining);
            // The two chunks moved 50 bytes in 2 seconds, which is 25 per second, so the remaining
            // 50 bytes take 2 seconds.
            stats.AddChunk(50, TimeSpan.FromSeconds(1));
            Assert.Equal(TimeSpan.FromSeconds(2), stats.TimeRemaining);
        }

        [Fact]
        public void AMissingLicenceZipIsReported()
        {
            // Reading hardlock data from a zip path that does not exist raises
            // FileNotFoundException.
            Assert.Throws<FileNotFoundException>(() => new ZippedLegacyHardlockDataProvider(Path.Combine(TestData.NewFolder(), "hl_1_2.zip")).GetHardlockData());
        }
    }
}
