namespace Cyviza.Common.Installation.Licencing.LegacyHardlock
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.IO.Compression;
    using System.Runtime.Serialization;
    using System.Xml;

    /// <summary>
    /// Represents a provider, providing the <see cref="HardlockData"/> present in a specified zip file.
    /// </summary>
    public class ZippedLegacyHardlockDataProvider : IHardlockDataProvider
    {
        /// <summary>
        /// Gets or sets the path to the zip file containing the <see cref="HardlockData"/>.
        /// </summary>
        public string ZipFilePath { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ZippedLegacyHardlockDataProvider"/> class.
        /// </summary>
        /// <param name="zipFilePath">The path to the zip file.</param>
        public ZippedLegacyHardlockDataProvider(string zipFilePath)
        {
            ZipFilePath = zipFilePath;
        }

        /// <summary>
        /// Gets the Hardlock licence information.
        /// </summary>
        /// <returns>
        /// <para>All <see cref="HardlockData"/> contained in the zip file.</para>
        /// </returns>
        public HardlockData GetHardlockData()
        {
            // Throws FileNotFoundException with the zip path before the archive is opened.
            verifyLicenceDataZipFile();

            // GetEntry returns null when the name does not match exactly, and Open then throws
            // NullReferenceException.
            using (ZipArchive archive = ZipFile.OpenRead(ZipFilePath))
            using (var fileStream = archive.GetEntry("LicenceInfo.xml").Open())
            {
                var hlData = readLicenceInfo(fileStream);
                return hlData;
            }
        }

        private void verifyLicenceDataZipFile()
        {
            if (!File.Exists(ZipFilePath))
            {
                throw new FileNotFoundException("Lizenz-Datei nicht gefunden.", ZipFilePath);
            }
        }

        [SuppressMessage(
            "Microsoft.Security",
            "CA3075:InsecureDTDProcessing",
            Justification = "Done intentionally")]
        private HardlockData readLicenceInfo(Stream licenceInfoXmlStream)
        {
            // With CheckCharacters off, the reader accepts characters outside the XML character
            // range instead of throwing.
            XmlReaderSettings settings = new XmlReaderSettings { CheckCharacters = false };

            IList<ProductLicenceInfo> productLicenceInfos;

            using (XmlReader reader = XmlReader.Create(licenceInfoXmlStream, settings))
            {
                // The root must be a data-contract list of ProductLicenceInfo. Any other root
                // throws SerializationException.
                var serializer = new DataContractSerializer(typeof(IList<ProductLicenceInfo>));
                var obj = serializer.ReadObject(reader);
                productLicenceInfos = (IList<ProductLicenceInfo>)obj;
            }
            // The zip path is kept as the source file, which the activator later reopens to
            // extract licence files.
            return new HardlockData(ZipFilePath, productLicenceInfos);
        }
    }
}
