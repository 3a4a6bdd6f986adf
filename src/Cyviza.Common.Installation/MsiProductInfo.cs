/*
 * Carries an MSI package's upgrade and product codes, name, version, installer path and size, and
 * install date; the DataContract and Serializable attributes let both DataContractSerializer and
 * runtime serialization handle it.
 */
using System;
using System.Runtime.Serialization;

namespace Cyviza.Common.Installation
{
    /// <summary> The basic properties of an MSI package. </summary>
    [DataContract,
     Serializable]
    public class MsiProductInfo
    {
        [DataMember]
        public Guid MsiUpgradeCode { get; set; }

        [DataMember]
        public Guid MsiProductCode { get; set; }

        [DataMember]
        public string MsiProductName { get; set; }

        [DataMember]
        public Version Version { get; set; }

        [DataMember]
        public string InstallerPath { get; set; }

        [DataMember]
        public long InstallerFileSize { get; set; }

        [DataMember]
        public DateTime InstallDate { get; set; }
    }
}
