using System;
using System.Runtime.Serialization;

namespace Cyviza.Common.Installation
{
    // note: derived CyvizaMsiProductInfo classes must be decorated with DataContract and DataMember attributes.
    [DataContract,
     Serializable]
    public class CyvizaMsiProductInfo : MsiProductInfo
    {
        [DataMember]
        public string CyvizaProductName { get; set; }

        [DataMember]
        public string CyvizaProductDisplayName { get; set; }

        [DataMember]
        public CyvizaProductCode CyvizaProductCode { get; set; }

        /// <summary> minimum revision of this product requiring the latest update. </summary>
        [DataMember]
        public int CyvizaCriticalUpdateRevision { get; set; }

        /// <summary>
        /// Falls back to 1 January 2015 when the package's build date property is missing or cannot
        /// be parsed as an XML date.
        /// </summary>
        [DataMember]
        public DateTime CyvizaBuildDate { get; set; }

        [DataMember]
        public bool CyvizaIsBetaVersion { get; set; }

        /// <summary> Whether this product requires the basic components. </summary>
        [DataMember]
        public bool CyvizaRequiresBasiskomponenten { get; set; }

        /// <summary>
        /// Set to InstallerConsts.NotPresentVersion rather than null when the package does not
        /// declare a required version.
        /// </summary>
        [DataMember]
        public Version CyvizaRequiredBasiskomponentenVersion { get; set; }
    }
}
