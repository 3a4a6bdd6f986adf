/*
 * Maps each prerequisite item to its installer file name and the command-line arguments for
 * install, repair and removal. The static constructor fills the table once, before Get or GetAll
 * is first used; Get rejects an item that has no entry, and GetAll hands out every registered
 * entry.
 */
using System;
using System.Collections.Generic;

namespace Cyviza.Common.Installation.Prerequisites
{
    /// <summary> The installers of the prerequisites and how they are run. </summary>
    public static class PrerequisiteDictionary
    {
        /// <summary>
        /// Filled only by the static constructor and not changed afterwards.
        /// </summary>
        private static Dictionary<PrerequisiteItem, PrerequisiteInfo> _dict;

        public static PrerequisiteInfo Get(PrerequisiteItem prerequisiteItem)
        {
            // The explicit check gives an ArgumentException naming the item instead of the
            // dictionary's KeyNotFoundException.
            if (!_dict.ContainsKey(prerequisiteItem))
            {
                throw new ArgumentException($"Unbekannte Voraussetzung: {prerequisiteItem}", nameof(prerequisiteItem));
            }

            return _dict[prerequisiteItem];
        }

        public static IEnumerable<PrerequisiteInfo> GetAll()
        {
            return _dict.Values;
        }

        private static void add(PrerequisiteItem item, string installerFileName, string installParameters, string repairParameters, string removeParameters)
        {
            // Dictionary.Add throws on a repeated item, so each item can be registered once;
            // VersionAvailable stays null here.
            _dict.Add(item, new PrerequisiteInfo {
                PrerequisiteItem = item,
                InstallerFileName = installerFileName,
                InstallParameters = installParameters,
                RepairParameters = repairParameters,
                RemoveParameters = removeParameters,
            });
        }

        static PrerequisiteDictionary()
        {
            _dict = new Dictionary<PrerequisiteItem, PrerequisiteInfo>();

            // MSI packages, run by MsiProductInstaller
            add(PrerequisiteItem.Basiskomponenten, "Basiskomponenten.msi", string.Empty, string.Empty, string.Empty);
            // Both MSI entries pass empty strings for all three parameter sets.
            add(PrerequisiteItem.AccessDatabaseEngine2010x64, "AceRedist_x64.msi", string.Empty, string.Empty, string.Empty);

            // setup programs, run by ExeSetupInstaller
            add(PrerequisiteItem.VC140x86, "vc_redist.x86.exe", "/install /quiet /norestart", "/repair /quiet /norestart", "/uninstall /quiet /norestart");
            add(PrerequisiteItem.VC140x64, "vc_redist.x64.exe", "/install /quiet /norestart", "/repair /quiet /norestart", "/uninstall /quiet /norestart");
            // Repair runs the driver installer with the same arguments as install.
            add(PrerequisiteItem.HardlockSysLegacyHLDriver, "haspdinst.exe", "-i -kp -nomsg", "-i -kp -nomsg", "-r -kp -nomsg");
            // Install and repair share arguments; removal adds /uninstall.
            add(PrerequisiteItem.CodeMeterRuntime, "CodeMeterRuntime.exe", "/q /norestart", "/q /norestart", "/q /uninstall /norestart");
        }
    }
}
