using System;
using System.Runtime.Serialization;

namespace Cyviza.Common.Net
{
    /// <summary>
    /// The proxy settings of the system maintenance configuration.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "")]
    public class ProxyConfiguration
    {
    }
}
