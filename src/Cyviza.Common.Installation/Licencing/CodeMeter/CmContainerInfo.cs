namespace Cyviza.Common.Installation.Licencing.CodeMeter
{
    using System;

    /// <summary>
    /// Represents a CodeMeter box container
    /// </summary>
    public class CmContainerInfo
    {
        /// <summary>
        /// Creates an <see cref="CmContainerInfo"/> instance of the provided unique serial
        /// </summary>
        /// <param name="uniqueSerial">Unique container serial</param>
        public CmContainerInfo(string uniqueSerial)
        {
            // Expects "<type>-<serial>", e.g. "3-1000" gives type 3 and serial 1000. Only the
            // first two dash-separated parts are read. A null argument throws
            // NullReferenceException, and non-numeric parts throw FormatException.
            if (!uniqueSerial.Contains("-")) { throw new ArgumentException("Invalid unique serial format"); }
            UniqueSerial = uniqueSerial;
            // Parses as int, then narrows to ushort. In the default unchecked context 65537
            // becomes 1, while the overload taking a location uses ushort.Parse and throws
            // OverflowException for it.
            ContainerType = (CmContainerType)(ushort)int.Parse(uniqueSerial.Split('-')[0]);
            Serial = uint.Parse(uniqueSerial.Split('-')[1]);
        }
        /// <summary>
        /// Creates an <see cref="CmContainerInfo"/> instance of the provided CodeMeter box type and serial
        /// </summary>
        /// <param name="containerType"><see cref="ushort"/> representation of <see cref="CmContainerType"/> element</param>
        /// <param name="serial">CodeMeter container serial</param>
        public CmContainerInfo(ushort containerType, uint serial)
        {   
            ContainerType = (CmContainerType)containerType;
            Serial = serial;
            // Formats the numeric type, so the result parses back through the string constructors,
            // e.g. (3, 1000) gives "3-1000".
            UniqueSerial = String.Format("{0}-{1}",containerType, serial);
        }
        /// <summary>
        /// Creates an <see cref="CmContainerInfo"/> instance of the provided CodeMeter box type and serial
        /// </summary>
        /// <param name="containerType"><see cref="CmContainerType"/> element</param>
        /// <param name="serial">CodeMeter container serial</param>
        public CmContainerInfo(CmContainerType containerType, uint serial)
        {   
            ContainerType = containerType;
            Serial = serial;
            // The ushort cast writes the number, not the enum name, so UniqueSerial stays
            // parseable by the string constructors.
            UniqueSerial = String.Format("{0}-{1}",(ushort)containerType, serial);
        }
        /// <summary>
        /// Creates an <see cref="CmContainerInfo"/> instance of the provided unique serial
        /// </summary>
        /// <param name="uniqueSerial">Unique container serial</param>
        /// <param name="location">
        /// <see cref="IdAssignmentStrategies.GetApplicableContainerLocation(global::CodeMeter.CmContainerType, int)"/>
        /// </param>
        public CmContainerInfo(string uniqueSerial, Location location)
        {
            if (!uniqueSerial.Contains("-")) { throw new ArgumentException("Invalid unique serial format"); }
            UniqueSerial = uniqueSerial;
            ContainerType = (CmContainerType)ushort.Parse(uniqueSerial.Split('-')[0]);
            Serial = uint.Parse(uniqueSerial.Split('-')[1]);
            // Only the overloads taking a location set it. The other three leave Location at its
            // default value.
            Location = location;
        }
        /// <summary>
        /// Creates an <see cref="CmContainerInfo"/> instance of the provided CodeMeter box type and serial
        /// </summary>
        /// <param name="containerType"><see cref="ushort"/> representation of <see cref="CmContainerType"/> element</param>
        /// <param name="serial">CodeMeter container serial</param>
        /// <param name="location">
        /// <see cref="IdAssignmentStrategies.GetApplicableContainerLocation(global::CodeMeter.CmContainerType, int)"/>
        /// </param>
        public CmContainerInfo(ushort containerType, uint serial, Location location)
        {   
            ContainerType = (CmContainerType)containerType;
            Serial = serial;
            UniqueSerial = String.Format("{0}-{1}",containerType, serial);
            Location = location;
        }
        /// <summary>
        /// Creates an <see cref="CmContainerInfo"/> instance of the provided CodeMeter box type and serial
        /// </summary>
        /// <param name="containerType"><see cref="CmContainerType"/> element</param>
        /// <param name="serial">CodeMeter container serial</param>
        /// <param name="location">
        /// <see cref="IdAssignmentStrategies.GetApplicableContainerLocation(global::CodeMeter.CmContainerType, int)"/>
        /// </param>
        public CmContainerInfo(CmContainerType containerType, uint serial, Location location)
        {   
            ContainerType = containerType;
            Serial = serial;
            UniqueSerial = String.Format("{0}-{1}",(ushort)containerType, serial);
            Location = location;
        }
        /// <summary>
        /// Gets the unique container serial
        /// </summary>
        public string UniqueSerial { get; private set; }
        /// <summary>
        /// Gets the CodeMeter box type
        /// <see cref="CmContainerType"/>
        /// </summary>
        public CmContainerType ContainerType { get; private set; }
        /// <summary>
        /// Gets the CodeMeter container serial
        /// </summary>
        public uint Serial { get; private set; }
        /// <summary>
        /// Gets the containers <see cref="Location"/> enum element
        /// </summary>
        public Location Location { get; private set; }
    }
}
