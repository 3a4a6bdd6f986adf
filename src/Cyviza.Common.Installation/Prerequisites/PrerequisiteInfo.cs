/*
 * Describes one prerequisite installer: its item, file name, arguments for install, repair and
 * removal, and the version available. PrerequisiteDictionary fills all but VersionAvailable.
 */
using System;
using System.Runtime.Serialization;

namespace Cyviza.Common.Installation.Prerequisites
{
    [DataContract]
    public class PrerequisiteInfo
    {
        [DataMember]
        public PrerequisiteItem PrerequisiteItem { get; set; }

        [DataMember]
        public string InstallerFileName { get; set; }

        [DataMember]
        public string InstallParameters { get; set; }

        [DataMember]
        public string RepairParameters { get; set; }

        [DataMember]
        public string RemoveParameters { get; set; }

        [DataMember]
        public Version VersionAvailable { get; set; }
    }
}
