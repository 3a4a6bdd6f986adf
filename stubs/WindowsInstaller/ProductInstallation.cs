// Stand-in for WiX DTF's Microsoft.Deployment.WindowsInstaller.ProductInstallation (msi.dll is Windows only):
// the products that the Installer stand-in recorded as installed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Microsoft.Deployment.WindowsInstaller
{
    /// <summary>
    /// Unlike Windows Installer, which reads its own registration data, this stub finds related
    /// products by opening each stored package copy through Database and comparing its UpgradeCode.
    /// </summary>
    public class ProductInstallation
    {
        internal const string PackageFileName = "package.msi";
        internal const string InstallDateFileName = "InstallDate";

        private readonly string _record;

        private ProductInstallation(string record)
        {
            _record = record;
        }

        public string LocalPackage => Path.Combine(_record, PackageFileName);

        public DateTime InstallDate =>
            DateTime.Parse(File.ReadAllText(Path.Combine(_record, InstallDateFileName)), null, DateTimeStyles.RoundtripKind);

        internal static string RecordFolder(string productCode) =>
            Path.Combine(Installer.StoreFolder, Guid.Parse(productCode).ToString("B"));

        /// <summary>The installed products whose package has the given upgrade code.</summary>
        public static IEnumerable<ProductInstallation> GetRelatedProducts(string upgradeCode)
        {
            if (!Directory.Exists(Installer.StoreFolder))
                yield break;

            var wanted = Guid.Parse(upgradeCode);
            foreach (var record in Directory.GetDirectories(Installer.StoreFolder))
            {
                var installation = new ProductInstallation(record);
                using (var db = new Database(installation.LocalPackage, DatabaseOpenMode.ReadOnly))
                {
                    if (Guid.TryParse(db.ExecutePropertyQuery("UpgradeCode"), out var code) && code == wanted)
                        yield return installation;
                }
            }
        }
    }
}
