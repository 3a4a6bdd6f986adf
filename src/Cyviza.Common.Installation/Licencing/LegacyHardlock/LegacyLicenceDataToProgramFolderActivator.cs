/*
 * Makes one product's licence active by writing its licence file into the product's install
 * directory. ActivateLicence first deletes any active legacy or CodeMeter licence file by calling
 * DeactivateLicence. It then extracts the file named in the product's licence info from the
 * hardlock's zip archive. If the name is not a bare file name or the archive has no such entry,
 * the method returns and the product is left with no active licence.
 */
namespace Cyviza.Common.Installation.Licencing.LegacyHardlock
{
    using System.IO;
    using System.IO.Compression;
    using System.Linq;

    /// <summary>
    /// Represent a licence activator setting up the legacy hardlock licence data in the
    /// hardlock's respective installation directory.
    /// </summary>
    public class LegacyLicenceDataToProgramFolderActivator : ILicenceActivator
    {
        #region ILicenceActivator Members

        /// <summary>
        /// Activates the licence for the specified <see cref="CyvizaProductCode"/>.
        /// </summary>
        /// <param name="hlData">The <see cref="HardlockData"/>.</param>
        /// <param name="productCode">The <see cref="CyvizaProductCode"/>.</param>
        public void ActivateLicence(HardlockData hlData, CyvizaProductCode productCode)
        {
            // The existing licence is removed before any checks, so every early return below
            // leaves no licence file rather than the previous one.
            DeactivateLicence(productCode);

            var productInstallDir = InstallerHelper.GetProductInstallDir(productCode);

            // First throws InvalidOperationException when the hardlock data holds no licence for
            // the product, and this happens after the old files are already deleted.
            var productLicenceInfo =  hlData.ProductLicenceInfos.First(p => p.CyvizaProductCode == productCode);

            string licenceFileName = productLicenceInfo.LicenceFileName;

            if (!isPlainFileName(licenceFileName))
            {
                return;
            }

            using (ZipArchive archive = ZipFile.OpenRead(hlData.HardlockSourceFile))
            {
                // Matching is case-insensitive on the entry's Name, which is only the file-name
                // part, so an entry stored in a subfolder of the archive still matches; the first
                // match wins.
                var entry = archive.Entries.FirstOrDefault(e => e.Name.ToLower() == licenceFileName.ToLower());
                if (entry == null)
                {
                    return;
                }

                string licenceFile = Path.Combine(productInstallDir, licenceFileName);
                // The overwrite flag set to true replaces any file already at the target path.
                entry.ExtractToFile(licenceFile, true);
            }
        }

        /// <summary>
        /// Deactivates the licence for the specified <see cref="CyvizaProductCode"/>.
        /// </summary>
        /// <param name="productCode">The <see cref="CyvizaProductCode"/>.</param>
        public void DeactivateLicence(CyvizaProductCode productCode)
        {
            var productInstallDir = InstallerHelper.GetProductInstallDir(productCode);

            var productConst = ProductConstsDictionary.Get(productCode);

            var activeLicenceFilePath = Path.Combine(productInstallDir, productConst.LegacyLicenceFileName);
            if (File.Exists(activeLicenceFilePath))
            {
                File.Delete(activeLicenceFilePath);
            }

            var activeCmLicenceFilePath = Path.Combine(productInstallDir, productConst.CodeMeterLicenceFileName);
            if (File.Exists(activeCmLicenceFilePath))
            {
                File.Delete(activeCmLicenceFilePath);
            }
        }

        #endregion ILicenceActivator Members

        /// <summary>
        /// Accepts only a non-empty name with no invalid file-name characters and no directory
        /// part, and rejects "." and "..". For example, "lic.dat" passes, while "sub\lic.dat" fails
        /// because Path.GetFileName returns "lic.dat", which differs from the input.
        /// </summary>
        private static bool isPlainFileName(string fileName)
        {
            return !string.IsNullOrEmpty(fileName)
                && fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && Path.GetFileName(fileName) == fileName
                && fileName != "."
                && fileName != "..";
        }
    }
}
