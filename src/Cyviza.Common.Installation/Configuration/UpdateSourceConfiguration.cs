/*
 * Holds where updates come from and how: the source kind, a shared folder path, a web service
 * credential, beta and replication flags, and the preferred web service protocol. A new instance
 * starts disabled, with an empty path, an empty credential, both flags off and Https.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

using Cyviza.Common.Authentication;
using Cyviza.Common.Net;

using WcfProtocol = Cyviza.Common.Net.Protocol;

namespace Cyviza.Common.Installation.Configuration
{
    [Serializable]
    [DataContract (Namespace = "")]
    public class UpdateSourceConfiguration
    {
        [DataMember]
        public ItemSource Source { get; set; }
        [DataMember, DefaultValue("")]
        public string SharedFolderUrl { get; set; }
        [DataMember]
        public ClearTextCredential WebServiceCredential { get; set; }
        [DataMember]
        public bool IncludeBetaVersions { get; set; }
        [DataMember]
        public bool ReplicateIntoSharedFolder { get; set; }
        /// <summary>
        /// DefaultValue does not set the property; the constructor and the deserializing hook below
        /// do.
        /// </summary>
        [DataMember, DefaultValue(WcfProtocol.Https)]
        public WcfProtocol PreferredWebserviceProtocol { get; set; }

        public UpdateSourceConfiguration()
        {
            Source = ItemSource.Disabled;
            SharedFolderUrl = string.Empty;
            WebServiceCredential = new ClearTextCredential();
            IncludeBetaVersions = false;
            ReplicateIntoSharedFolder = false;
            PreferredWebserviceProtocol = WcfProtocol.Https;
        }

        /// <summary>
        /// Runs before stored members are read, so data with no protocol member comes back as
        /// Https.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            PreferredWebserviceProtocol = WcfProtocol.Https;
        }
    }
}
