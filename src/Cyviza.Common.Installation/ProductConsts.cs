using System;
using System.IO;

using Cyviza.Common.Installation.Licencing;

namespace Cyviza.Common.Installation
{
    /// <summary> The fixed facts about a Cyviza product, see <see cref="ProductConstsDictionary"/>. </summary>
    public class ProductConsts
    {
        public CyvizaProductCode CyvizaProductCode { get; set; }
        public string ProductName { get; set; }
        public string MainExecutable { get; set; }
        public string LegacyLicenceFileName { get; set; }
        public string RegistrySubKeyName { get; set; }
        public LicenceRequirement LicenceRequirement { get; set; }
        public string InstallationFolderName { get; set; }
        public Guid MsiUpgradeCode { get; set; }
        public string MsiNameBase { get; set; }

        /// <summary> The CodeMeter licence file beside the legacy one (WERT.dll: WERT_cm.dll); empty without a legacy licence file. </summary>
        public string CodeMeterLicenceFileName
        {
            get
            {
                if (string.IsNullOrEmpty(LegacyLicenceFileName))
                    return string.Empty;

                // Only the file name is kept, so a path is dropped: dir\WERT.dll gives
                // WERT_cm.dll.
                return Path.GetFileNameWithoutExtension(LegacyLicenceFileName) + "_cm" + Path.GetExtension(LegacyLicenceFileName);
            }
        }
    }
}
