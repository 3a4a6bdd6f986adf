/*
 * Describes one product licence read from a licence file, serialized with an empty contract
 * namespace. Raw integer fields hold encoded dates and codes, and computed properties turn them
 * into typed values. Identity is the SHA1 text of the licence file, compared ignoring case.
 */
using System;
using System.Runtime.Serialization;
using Cyviza.Common.Extensions;

namespace Cyviza.Common.Installation.Licencing
{
    [DataContract(Namespace = "")]
    public class ProductLicenceInfo : IEquatable<ProductLicenceInfo>
    {
        [DataMember]
        public int AblaufDatum { get; set; }
        [DataMember]
        public int AnzahlLizenzen { get; set; }
        [DataMember]
        public string Firmenkopf { get; set; }
        [DataMember]
        public int HardlockModulnummer { get; set; }
        [DataMember]
        public int HardlockSubCode { get; set; }
        [DataMember]
        public int Kundennummer { get; set; }
        [DataMember]
        public DateTime LicenceFileCreated { get; set; }
        [DataMember]
        public string LicenceFileName { get; set; }
        [DataMember]
        public string LicenceFileSHA1 { get; set; }
        [DataMember]
        public int ProductCode { get; set; }
        [DataMember]
        public string ProductDisplayName { get; set; }
        [DataMember]
        public int Spezialnummer { get; set; }
        [DataMember]
        public int WVEnde { get; set; }
        [DataMember]
        public int LPI { get; set; }

		public CyvizaProductCode CyvizaProductCode
        {
            get
            {
                // A plain cast, so a ProductCode with no matching enum member still produces a
                // value.
                return (CyvizaProductCode)ProductCode;
            }
        }

        public HardlockNumber HardlockNumber
        {
            get
            {
                // A new instance is built on each call, so compare it with Equals, not ==.
                return new HardlockNumber(Kundennummer, HardlockModulnummer, HardlockSubCode);
            }
        }

        public DateTime WVExpirationDate
        {
            get
            {
                // WVEnde holds year*100+month, and the result is the last day of that month at
                // 23:59:59. A month outside 1 to 12, or year 0 as when WVEnde is 0, makes the
                // DateTime constructor throw ArgumentOutOfRangeException.
                var month = this.WVEnde % 100;
                var year = this.WVEnde / 100;
                return new DateTime(year, month, DateTime.DaysInMonth(year, month), 23, 59, 59);
            }
        }

        public DateTime LicenceExpirationDate
        {
            get
            {
                // 0 means no expiry and is returned as DateTime.MaxValue, which
                // LicenceExpirationChecker treats as unset.
                if(AblaufDatum == 0)
                    return DateTime.MaxValue;

                var year  = AblaufDatum / 10000;
                // AblaufDatum holds year*10000+month*100+day; this subtraction gives the same
                // result as (AblaufDatum/100)%100.
                var month = (AblaufDatum / 100) - year * 100;
                var day   = AblaufDatum % 100;
                return new DateTime(year, month, day);
            }
        }

        public LicenceProtectionInterface LicenceProtectionInterface
        {
            get
            {
                // When no interface was stored, it is inferred from the file name and written back
                // to LPI. Reading this property therefore changes the object, and later
                // serialization carries the inferred value.
                if(LPI == 0)
                {
                    // determine Licence Protection Interface based on file name
                    if(LicenceFileName.Contains("_cm.dll", StringComparison.CurrentCultureIgnoreCase))
                        LPI = (int)LicenceProtectionInterface.CodeMeter;
                    else
                        LPI = (int)LicenceProtectionInterface.Sentinel;
                }

                return (LicenceProtectionInterface)LPI;
            }
        }

        public bool Equals(ProductLicenceInfo other)
        {
            if(other == null)
                return false;

            // Two licences are equal when their file SHA1 strings match ignoring case, whatever
            // their other fields hold.
            return LicenceFileSHA1.Equals(other.LicenceFileSHA1, StringComparison.InvariantCultureIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ProductLicenceInfo);
        }

        public override int GetHashCode()
        {
            // Hashes with the same comparer, so SHA1 strings that differ only in case share a
            // hash.
            return StringComparer.InvariantCultureIgnoreCase.GetHashCode(LicenceFileSHA1);
        }
    }
}
