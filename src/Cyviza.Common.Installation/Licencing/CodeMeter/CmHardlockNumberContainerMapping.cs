namespace Cyviza.Common.Installation.Licencing.CodeMeter
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.Serialization;
    using System.ServiceModel;

    /// <summary>
    /// Represents a CodeMeter container serial/hardlock number mapping
    /// </summary>
    [DataContract]
    [MessageContract]
    [Serializable]
    [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "Intentionally")]
    public class CmHardlockNumberContainerMapping
    {
        /// <summary>
        /// Gets or sets the unique container serial
        /// </summary>
        [DataMember]
        [MessageHeader]
        public string UniqueSerial { get; set; }
        /// <summary>
        /// Gets or sets the hardlock number
        /// </summary>
        [DataMember]
        [MessageHeader]
        public HardlockNumber HardlockNumber { get; set; }
    }
}
