/*
 * Identifies a hardlock by Kundennummer, HardlockModulnummer and SubCode, and can be sent as a WCF
 * data or message contract. Equals and GetHashCode use all three fields. The separate comparer
 * class ignores SubCode, so two numbers that differ only there count as equal under it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Cyviza.Common.Installation.Licencing
{
    [Serializable]
    [DataContract]
    [MessageContract]
    public class HardlockNumber : IEquatable<HardlockNumber>
    {
        /// <summary>
        /// parameterless ctor required for WCF deserialization
        /// </summary>
        public HardlockNumber()
        {
        }

        /// <summary>
        /// subCode defaults to 0, which ToString treats as having no sub code.
        /// </summary>
        public HardlockNumber(Int32 kundennummer, Int32 hardlockModulnummer, int subCode = 0)
        {
            Kundennummer        = kundennummer;
            HardlockModulnummer = hardlockModulnummer;
            SubCode             = subCode;
        }

        [DataMember]
        [MessageHeader]
        public Int32 Kundennummer { get; set; }
        [DataMember]
        [MessageHeader]
        public Int32 HardlockModulnummer { get; set; }
        [DataMember]
        [MessageHeader]
        public Int32 SubCode { get; set; }

        public override String ToString()
        {
            // When both numbers are zero, the result is a fixed text whatever SubCode holds.
            if(Kundennummer == 0 && HardlockModulnummer == 0)
                return "Kein Hardlock";

            // For example, 1234, 5, 0 prints 1234/5, and 1234, 5, 2 prints 1234/5.2;
            // HardlockNumberParser reads both forms back.
            if(SubCode == 0)
                return $"{Kundennummer}/{HardlockModulnummer}";

            return $"{Kundennummer}/{HardlockModulnummer}.{SubCode}";
        }

        public bool Equals(HardlockNumber other)
        {
            if(other == null)
                return false;

            return Kundennummer == other.Kundennummer &&
                   HardlockModulnummer == other.HardlockModulnummer &&
                   SubCode == other.SubCode;
        }

        public override bool Equals(object obj)
        {
            if(obj == null)
                return false;

            if((obj is HardlockNumber) == false)
                return false;

            return Equals(obj as HardlockNumber);
        }

        public override Int32 GetHashCode()
        {
            // XOR gives equal numbers equal hashes. 1/2/0 and 2/1/0 also collide, which only slows
            // lookups.
            return (Kundennummer.GetHashCode() ^ HardlockModulnummer.GetHashCode() ^ SubCode.GetHashCode());
        }
    }

    public class HardlockNumberEqualityComparer : EqualityComparer<HardlockNumber>
    {
        /// <summary>
        /// SubCode is not compared, so 1234/5 and 1234/5.2 are equal here although
        /// HardlockNumber.Equals treats them as different.
        /// </summary>
        public override Boolean Equals(HardlockNumber x, HardlockNumber y)
        {
            return x.Kundennummer == y.Kundennummer && x.HardlockModulnummer == y.HardlockModulnummer;
        }

        public override int GetHashCode(HardlockNumber obj)
        {
            // The hash also leaves out SubCode, which keeps it consistent with Equals above.
            return obj.Kundennummer.GetHashCode() ^ obj.HardlockModulnummer.GetHashCode();
        }
    }
}
