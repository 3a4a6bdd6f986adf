/*
 * Root of the persisted system maintenance settings: update source, proxy and a desktop-link skip
 * flag, all data members in an empty namespace. The constructor, also reached through
 * CreateDefaultConfiguration for the container's default, fills both sub-configurations so neither
 * starts null.
 */
namespace Cyviza.Common.Installation.Configuration
{
    using System;
    using System.Runtime.Serialization;

    using Cyviza.Common.Installation.Autofac.Modules;
    using Cyviza.Common.Net;

    [Serializable]
    [DataContract(Namespace = "")]
    public class SystemMaintenanceConfiguration
    {
        public static SystemMaintenanceConfiguration CreateDefaultConfiguration()
        {
            return new SystemMaintenanceConfiguration();
        }

        public SystemMaintenanceConfiguration()
        {
            UpdateSourceConfiguration = new UpdateSourceConfiguration();
            ProxyConfiguration = new ProxyConfiguration();
        }

        [DataMember]
        public UpdateSourceConfiguration UpdateSourceConfiguration { get; set; }
        [DataMember]
        public ProxyConfiguration ProxyConfiguration { get; set; }

        [DataMember]
        public bool SkipDesktopLink { get; set; }
    }
}
