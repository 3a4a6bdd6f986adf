/*
 * Holds the protocol choice, endpoint addresses and proxy flags for three update services: self
 * update, control and streaming. The constructor first sets built-in defaults and then lets values
 * found under a machine registry key replace them, so any registry value that is present wins.
 * Each service has an Http and an Https endpoint plus a Protocol property, and the registration
 * module reads that Protocol to pick which endpoint's channel to hand out.
 */
using System.ServiceModel;
using Microsoft.Win32;
using System;
using Cyviza.Common.Net;
using Cyviza.Common.Installation;

namespace Cyviza.Common.Installation.Updating.WCF
{
    public class CyvizaWcfServiceConfiguration
    {
        /// <summary>
        /// Overrides must run after defaults, or the defaults would overwrite the registry values.
        /// Parse errors raised in LoadOverrides propagate out of the constructor.
        /// </summary>
        public CyvizaWcfServiceConfiguration()
        {
            LoadDefaults();
            LoadOverrides();
        }

        /// <summary>
        /// Sets all three protocols to Https, uses the system proxy and does not bypass it for
        /// local addresses. Outside the debug branch the three Http endpoints are not assigned, so
        /// on first construction they stay null unless a registry override supplies them.
        /// </summary>
        public void LoadDefaults()
        {
            SelfUpdateProtocol = Protocol.Https;
            ControlProtocol = Protocol.Https;
            StreamingProtocol = Protocol.Https;

            UseDefaultProxy = true;
            BypassProxyOnLocal = false;

            SelfUpdateEndpointHttps = new EndpointAddress("https://update.vendor.example/UpdateService-v2.0/SelfUpdateService.svc");
            ControlEndpointHttps = new EndpointAddress("https://update.vendor.example/UpdateService-v2.0/ControlService.svc");
            StreamingEndpointHttps = new EndpointAddress("https://update.vendor.example/UpdateService-v2.0/StreamingService.svc");

            // With the debug flag set, every protocol switches to Http and all six endpoints move
            // to another host, with one port for Http and another for Https.
            if (Debugging.USE_LOCAL_WCF_DEBUG_SERVER)
            {
                SelfUpdateProtocol = Protocol.Http;
                ControlProtocol = Protocol.Http;
                StreamingProtocol = Protocol.Http;

                SelfUpdateEndpointHttp = new EndpointAddress("http://webserver-clone.example:8081/UpdateService-v2.0/SelfUpdateService.svc");
                SelfUpdateEndpointHttps = new EndpointAddress("https://webserver-clone.example:8082/UpdateService-v2.0/SelfUpdateService.svc");
                ControlEndpointHttp = new EndpointAddress("http://webserver-clone.example:8081/UpdateService-v2.0/ControlService.svc");
                ControlEndpointHttps = new EndpointAddress("https://webserver-clone.example:8082/UpdateService-v2.0/ControlService.svc");
                StreamingEndpointHttp = new EndpointAddress("http://webserver-clone.example:8081/UpdateService-v2.0/StreamingService.svc");
                StreamingEndpointHttps = new EndpointAddress("https://webserver-clone.example:8082/UpdateService-v2.0/StreamingService.svc");
            }
        }

        /// <summary>
        /// Each registry value is optional: a missing value or key yields null and leaves the
        /// current setting. Protocol strings are parsed case-insensitively, so "http" and "HTTPS"
        /// both work, while an unknown name makes Enum.Parse throw ArgumentException.
        /// </summary>
        public void LoadOverrides()
        {
            // Protocol for self update
            var protocolSelfUpdate = Registry.GetValue(OverrideBaseKey, "SelfUpdateProtocol", null) as string;
            // A protocol value stored as a non-string type, such as a DWORD, becomes null through
            // the as-string cast and is ignored.
            if (protocolSelfUpdate != null)
                SelfUpdateProtocol = (Protocol)Enum.Parse(typeof(Protocol), protocolSelfUpdate, true);

            // Protocol for control service
            var protocolControl = Registry.GetValue(OverrideBaseKey, "ControlProtocol", null) as string;
            if (protocolControl != null)
                ControlProtocol = (Protocol)Enum.Parse(typeof(Protocol), protocolControl, true);

            // Protocol for streaming service
            var protocolStreaming = Registry.GetValue(OverrideBaseKey, "StreamingProtocol", null) as string;
            if (protocolStreaming != null)
                StreamingProtocol = (Protocol)Enum.Parse(typeof(Protocol), protocolStreaming, true);

            // Use default proxy
            var useDefaultProxy = Registry.GetValue(OverrideBaseKey, "UseDefaultProxy", null);
            // Convert.ToBoolean accepts a DWORD (0 is false, any other number true) or the strings
            // True/False; any other string throws FormatException.
            if (useDefaultProxy != null)
                UseDefaultProxy = Convert.ToBoolean(useDefaultProxy);

            // Bypass default proxy on local
            var bypassProxyOnLocal = Registry.GetValue(OverrideBaseKey, "BypassProxyOnLocal", null);
            if (bypassProxyOnLocal != null)
                BypassProxyOnLocal = Convert.ToBoolean(bypassProxyOnLocal);

            //
            // EndpointAddress's for self update services
            //

            var uriSelfUpdateHttp = Registry.GetValue(OverrideBaseKey, "SelfUpdateUrlHttp", null) as string;
            // Unlike the protocol checks, IsNullOrEmpty also skips an empty string, so a blank URL
            // keeps the current endpoint; a malformed non-empty URL makes the EndpointAddress
            // constructor throw.
            if (!string.IsNullOrEmpty(uriSelfUpdateHttp))
                SelfUpdateEndpointHttp = new EndpointAddress(uriSelfUpdateHttp);

            var uriSelfUpdateHttps = Registry.GetValue(OverrideBaseKey, "SelfUpdateUrlHttps", null) as string;
            if (!string.IsNullOrEmpty(uriSelfUpdateHttps))
                SelfUpdateEndpointHttps = new EndpointAddress(uriSelfUpdateHttps);

            //
            // EndpointAddress's for update services
            //

            var uriControlHttp = Registry.GetValue(OverrideBaseKey, "ControlUrlHttp", null) as string;
            if (!string.IsNullOrEmpty(uriControlHttp))
                ControlEndpointHttp = new EndpointAddress(uriControlHttp);

            var uriControlHttps = Registry.GetValue(OverrideBaseKey, "ControlUrlHttps", null) as string;
            if (!string.IsNullOrEmpty(uriControlHttps))
                ControlEndpointHttps = new EndpointAddress(uriControlHttps);

            //
            // EndpointAddress's for streaming services
            //

            var uriStreamingHttp = Registry.GetValue(OverrideBaseKey, "StreamingUrlHttp", null) as string;
            if (!string.IsNullOrEmpty(uriStreamingHttp))
                StreamingEndpointHttp = new EndpointAddress(uriStreamingHttp);

            var uriStreamingHttps = Registry.GetValue(OverrideBaseKey, "StreamingUrlHttps", null) as string;
            if (!string.IsNullOrEmpty(uriStreamingHttps))
                StreamingEndpointHttps = new EndpointAddress(uriStreamingHttps);
        }

        /// <summary>
        /// Recomputed on every read under HKEY_LOCAL_MACHINE: on a 64-bit OS the path is
        /// Software\Wow6432Node\Cyviza\Overrides\WcfUpdateServices, on 32-bit it is
        /// Software\Cyviza\Overrides\WcfUpdateServices.
        /// </summary>
        private string OverrideBaseKey
        {
            get
            {
                string architecture = Environment.Is64BitOperatingSystem ? @"\Wow6432Node" : string.Empty;
                return $"HKEY_LOCAL_MACHINE\\Software{architecture}\\Cyviza\\Overrides\\WcfUpdateServices";
            }
        }
        /// <summary>
        /// Endpoint setters are private, so endpoints change only through LoadDefaults and
        /// LoadOverrides, while callers can also set the protocols and proxy flags directly.
        /// </summary>
        public EndpointAddress SelfUpdateEndpointHttp { get; private set; }
        public EndpointAddress SelfUpdateEndpointHttps { get; private set; }
        public EndpointAddress ControlEndpointHttp { get; private set; }
        public EndpointAddress ControlEndpointHttps { get; private set; }
        public EndpointAddress StreamingEndpointHttp { get; private set; }
        public EndpointAddress StreamingEndpointHttps { get; private set; }
        public Protocol SelfUpdateProtocol { get; set; }
        public Protocol ControlProtocol { get; set; }
        public Protocol StreamingProtocol { get; set; }
        public bool UseDefaultProxy { get; set; }
        public bool BypassProxyOnLocal { get; set; }
    }
}
