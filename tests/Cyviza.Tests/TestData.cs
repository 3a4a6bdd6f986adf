/*
 * Builds test inputs on disk under one temporary run folder that is removed when the process
 * exits. It makes MSI packages with the msibuild tool from a Property table, and licence zips
 * holding a serialized licence list plus one file per licence. Each licence info carries a hash
 * text built from its fields, and the same text is written as its licence file's content, so tests
 * can match files to infos.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization;
using Cyviza.Common.Installation;
using Cyviza.Common.Installation.Licencing;

namespace Cyviza.Tests
{
    /// <summary> Builds the files a shared folder holds: Cyviza MSI packages (msibuild) and licence zips. </summary>
    internal static class TestData
    {
        /// <summary>
        /// A GUID in the name keeps separate test runs from sharing a folder.
        /// </summary>
        private static readonly string RunFolder = Path.Combine(Path.GetTempPath(), "cyviza-tests-" + Guid.NewGuid().ToString("N"));

        static TestData()
        {
            // Deleting the whole run folder at exit also removes every folder handed out by
            // NewFolder.
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => Directory.Delete(RunFolder, true);
        }

        public static string NewFolder()
        {
            var folder = Path.Combine(RunFolder, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary> An MSI package of the product carrying the properties MsiFileProductInfoProvider reads. </summary>
        public static string Msi(string folder, CyvizaProductCode product, string version, int criticalRevision = 0, string buildDate = "2026-06-01T00:00:00")
        {
            var consts = ProductConstsDictionary.Get(product);
            var properties = new Dictionary<string, string>
            {
                ["ProductCode"] = Guid.NewGuid().ToString("B").ToUpperInvariant(),
                ["UpgradeCode"] = consts.MsiUpgradeCode.ToString("B"),
                ["ProductName"] = "Cyviza " + consts.ProductName,
                ["ProductVersion"] = version,
                ["CyvizaProductName"] = consts.ProductName,
                ["CyvizaProductDisplayName"] = consts.ProductName + " " + version,
                ["CyvizaProductCode"] = ((int)product).ToString(),
                ["CyvizaCriticalUpdateRevision"] = criticalRevision.ToString(),
                ["CyvizaBuildDate"] = buildDate,
                ["CyvizaRequiresBasiskomponenten"] = "False",
            };
            Directory.CreateDirectory(folder);
            var idt = Path.Combine(folder, "Property.idt");
            // The file uses the IDT text layout: column names, column definitions, then the table
            // name with its key column, followed by one tab-separated row per property.
            File.WriteAllText(idt, "Property\tValue\r\ns72\tl0\r\nProperty\tProperty\r\n"
                + string.Concat(properties.Select(p => $"{p.Key}\t{p.Value}\r\n")));
            var msi = Path.Combine(folder, consts.MsiNameBase + ".msi");
            // Deleting any earlier package of the same name makes msibuild start from a new
            // database.
            File.Delete(msi);
            using (var msibuild = Process.Start("msibuild", $"\"{msi}\" -i \"{idt}\""))
                msibuild.WaitForExit();
            File.Delete(idt);
            return msi;
        }

        public static ProductLicenceInfo Licence(int kundennummer, int modulnummer, CyvizaProductCode product, DateTime created, int wvEnde = 209912, int ablaufDatum = 0)
        {
            var fileName = ProductConstsDictionary.Get(product).LegacyLicenceFileName;
            return new ProductLicenceInfo
            {
                Kundennummer = kundennummer,
                HardlockModulnummer = modulnummer,
                ProductCode = (int)product,
                LicenceFileName = fileName,
                LicenceFileCreated = created,
                LicenceFileSHA1 = $"{kundennummer}{modulnummer}{product}{created.Ticks}",
                WVEnde = wvEnde,
                AblaufDatum = ablaufDatum,
            };
        }

        /// <summary> A licence zip hl_K_M.zip: LicenceInfo.xml as DataContractSerializer writes IList&lt;ProductLicenceInfo&gt;, and each licence file. </summary>
        public static string LicenceZip(string folder, params ProductLicenceInfo[] licences)
        {
            Directory.CreateDirectory(folder);
            // The zip is named after the first licence's hardlock number, so the licences passed
            // are expected to share a hardlock, and at least one must be given.
            var zip = Path.Combine(folder, InstallerHelper.GetLegacyHardlockZipFileName(licences[0].HardlockNumber));
            File.Delete(zip);
            using (var archive = ZipFile.Open(zip, ZipArchiveMode.Create))
            {
                using (var stream = archive.CreateEntry(InstallerConsts.LicenceInfoFileName).Open())
                    new DataContractSerializer(typeof(IList<ProductLicenceInfo>)).WriteObject(stream, licences.ToList());
                foreach (var licence in licences)
                    using (var writer = new StreamWriter(archive.CreateEntry(licence.LicenceFileName).Open()))
                        writer.Write(licence.LicenceFileSHA1);
            }
            return zip;
        }
    }
}
