/*
 * Holds the licences found for one hardlock as a data contract. The internal constructor copies
 * the given licences and takes the hardlock number and creation time from the first of them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;

namespace Cyviza.Common.Installation.Licencing
{
    [DebuggerDisplay("HL {HardlockNumber} (created {HardlockFileCreated})")]
    [DataContract]
    public class HardlockData
    {
        /// <summary>
        /// record only for deserialization
        /// </summary>
        public HardlockData()
        {
        }

        /// <summary>
        /// The hardlock number and creation time come from the first licence only; the other
        /// licences are kept but never compared with it.
        /// </summary>
        internal HardlockData(string hardlockSourceFile, IList<ProductLicenceInfo> productLicenceInfos)
        {
            HardlockSourceFile = hardlockSourceFile;
            initialize(productLicenceInfos);
        }

        [DataMember]
        public HardlockNumber HardlockNumber { get; private set; }

        [DataMember]
        public DateTime       HardlockFileCreated { get; set; }
        [DataMember]
        public string         HardlockSourceFile  { get; set; }
        [DataMember]
        public List<ProductLicenceInfo> ProductLicenceInfos { get; private set; }

        private void initialize(IList<ProductLicenceInfo> productLicenceInfos)
        {
            // Copying keeps later changes to the caller's list out of this object. A null list
            // makes the List constructor throw, and an empty one makes First throw
            // InvalidOperationException.
            ProductLicenceInfos = new List<ProductLicenceInfo>(productLicenceInfos);

            var licence = ProductLicenceInfos.First();
            HardlockNumber = licence.HardlockNumber;
            HardlockFileCreated = licence.LicenceFileCreated;
        }
    }
}
