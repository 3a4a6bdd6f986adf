/*
 * Reads a proxy address and port from a fixed machine registry key when constructed; a blank or
 * missing address means the system proxy is used.
 */
using Microsoft.Win32;
using System;

namespace Cyviza.Common.Installation.Updating.WCF
{
    internal class ProxyConfig
    {
        private const string RegistryPath = @"HKEY_LOCAL_MACHINE\Software\Wow6432Node\Cyviza\Cyviza ControlCenter";

        public string ProxyAddress { get; private set; }
        public int ProxyPort { get; private set; }
        public bool UseSystemProxy => string.IsNullOrWhiteSpace(ProxyAddress);

        public ProxyConfig()
        {
            LoadSettingsFromRegistry();
        }

        private void LoadSettingsFromRegistry()
        {
            try
            {
                ProxyAddress = (string)Registry.GetValue(RegistryPath, "ProxyAddress", null);
                // GetValue returns null when the key is missing, and Convert turns that into 0;
                // the 8080 default applies only when the key exists but lacks the value.
                ProxyPort = Convert.ToInt32(Registry.GetValue(RegistryPath, "ProxyPort", 8080));
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error reading proxy settings from registry: {ex.Message}");
                // If the address cast threw, the port was never assigned and stays 0.
                ProxyAddress = null;
            }
        }
    }
}
