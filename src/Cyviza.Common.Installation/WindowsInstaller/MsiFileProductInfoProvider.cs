/*
 * Reads product details from an MSI package file by opening it as a read-only Windows Installer
 * database. GetMsiProductInfo returns only the standard properties, while GetCyvizaMsiProductInfo
 * adds the Cyviza-specific properties on top of the same standard ones. Each call opens and
 * disposes its own database handle, so the file is not held open between calls.
 */
using System;
using System.IO;
using System.Xml;
using Microsoft.Deployment.WindowsInstaller;
using NLog;

namespace Cyviza.Common.Installation.WindowsInstaller
{
    /// <summary> Provides basic properties of any MSI package file. </summary>
    public class MsiFileProductInfoProvider : IMsiFileProductInfoProvider
    {
        public MsiFileProductInfoProvider(string fileName)
        {
            _log = LogManager.GetCurrentClassLogger();

            _fileName = fileName;
        }

        public CyvizaMsiProductInfo GetCyvizaMsiProductInfo()
        {
            _log.Debug("Getting Cyviza MSI product info from {0}", _fileName);

            using (var msiDb = new Database(_fileName, DatabaseOpenMode.ReadOnly))
            {
                var basicInfo = parseInfo(_fileName, msiDb);

                // A missing or empty required version property becomes NotPresentVersion; a
                // non-empty one must parse as a Version, or the constructor throws.
                string strRequiredBcVersion = InstallerHelper.GetMsiProperty(msiDb,
                    InstallerConsts.MsiProperties.CyvizaRequiredBasiskomponentenVersion);
                Version requiredBCVersion =
                    string.IsNullOrEmpty(strRequiredBcVersion)
                    ? InstallerConsts.NotPresentVersion
                    : new Version(strRequiredBcVersion);

                // The beta flag defaults to false when the property is empty; otherwise bool.Parse
                // accepts only true or false in any letter case and throws on any other text.
                bool isBetaVersion = (!string.IsNullOrEmpty(
                    InstallerHelper.GetMsiProperty(msiDb, InstallerConsts.MsiProperties.CyvizaBetaVersion)))
                    && bool.Parse(InstallerHelper.GetMsiProperty(msiDb, InstallerConsts.MsiProperties.CyvizaBetaVersion));

                // This fixed default is kept whenever the build date cannot be read or parsed.
                DateTime buildDate = new DateTime(2015, 1, 1);

                try
                {
                    // RoundtripKind keeps the zone information: a trailing Z yields a UTC value,
                    // an offset yields local time, and no zone yields Unspecified; any exception
                    // lands in the empty catch.
                    buildDate = XmlConvert.ToDateTime(
                    InstallerHelper.GetMsiProperty(msiDb, InstallerConsts.MsiProperties.CyvizaBuildDate), XmlDateTimeSerializationMode.RoundtripKind);
                }
                catch
                {
                    
                }
                

                _log.Debug("Info extracted successfully, returning CyvizaMsiProductInfo.");

                // Unlike the optional properties above, product code, critical update revision and
                // the requires-basic-components flag are parsed without fallback, so the package
                // must carry them or int.Parse and bool.Parse throw. The product code cast accepts
                // any integer, defined enum member or not, and InstallDate is left unset.
                return new CyvizaMsiProductInfo
                {
                    MsiUpgradeCode = basicInfo.MsiUpgradeCode,
                    MsiProductCode = basicInfo.MsiProductCode,
                    MsiProductName = basicInfo.MsiProductName,
                    Version = basicInfo.Version,
                    InstallerPath = basicInfo.InstallerPath,
                    InstallerFileSize = basicInfo.InstallerFileSize,
                    CyvizaProductName = InstallerHelper.GetMsiProperty(msiDb,
                        InstallerConsts.MsiProperties.CyvizaProductName),
                    CyvizaProductDisplayName = InstallerHelper.GetMsiProperty(msiDb,InstallerConsts.MsiProperties.CyvizaProductDisplayName),
                    CyvizaProductCode = (CyvizaProductCode)(int.Parse(InstallerHelper.GetMsiProperty(msiDb,
                        InstallerConsts.MsiProperties.CyvizaProductCode))),
                    CyvizaCriticalUpdateRevision =
                        int.Parse(InstallerHelper.GetMsiProperty(msiDb,
                            InstallerConsts.MsiProperties.CyvizaCriticalUpdateRevision)),
                    CyvizaBuildDate =
                        buildDate,
                    CyvizaIsBetaVersion = isBetaVersion,
                    CyvizaRequiresBasiskomponenten = bool.Parse(InstallerHelper.GetMsiProperty(msiDb,
                        InstallerConsts.MsiProperties.CyvizaRequiresBasiskomponenten)),
                    CyvizaRequiredBasiskomponentenVersion = requiredBCVersion
                };
            }
        }

        public MsiProductInfo GetMsiProductInfo()
        {
            using (var msiDb = new Database(_fileName, DatabaseOpenMode.ReadOnly))
            {
                return parseInfo(_fileName, msiDb);
            }
        }

        /// <summary>
        /// Reads the standard MSI properties: the upgrade and product codes must be valid GUID text
        /// and the product version valid Version text, or parsing throws. The file size comes from
        /// the file system, not from the database.
        /// </summary>
        private MsiProductInfo parseInfo(string fileName, Database msiDb)
        {
            return new MsiProductInfo
            {
                MsiUpgradeCode =
                    Guid.Parse(
                        msiDb.ExecutePropertyQuery(
                            InstallerConsts.MsiProperties.UpgradeCode)),
                MsiProductCode =
                    Guid.Parse(
                        msiDb.ExecutePropertyQuery(
                            InstallerConsts.MsiProperties.ProductCode)),
                MsiProductName =
                    msiDb.ExecutePropertyQuery(
                        InstallerConsts.MsiProperties.ProductName),
                Version =
                    Version.Parse(
                        msiDb.ExecutePropertyQuery(
                            InstallerConsts.MsiProperties.ProductVersion)),
                InstallerPath = fileName,
                InstallerFileSize = new FileInfo(fileName).Length
            };
        }

        private readonly Logger _log;

        private readonly string _fileName;
    }
}
