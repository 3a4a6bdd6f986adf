using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Cyviza.Common.Installation;

namespace Cyviza.Tests
{
    /// <summary>
    /// The update web service stand-in (stubs/UpdateService) on a free port over a folder built here, and a
    /// registry-stand-in store whose overrides point the Downloader at it.
    /// </summary>
    public class UpdateServiceFixture : IDisposable
    {
        public const string User = "kunde";
        public const string Password = "geheim";

        private readonly Process _service;

        public UpdateServiceFixture()
        {
            Root = TestData.NewFolder();
            Served = Path.Combine(Root, "served");
            var setups = Path.Combine(Served, InstallerConsts.SetupsFolderName);
            TestData.Msi(setups, CyvizaProductCode.WERT, "2.0.0");
            TestData.Msi(setups, CyvizaProductCode.WERTWASS, "2.0.0");
            var licences = Path.Combine(Served, InstallerConsts.LicenceDataFolderName);
            TestData.LicenceZip(licences, TestData.Licence(1234, 5, CyvizaProductCode.WERT, new DateTime(2026, 5, 1)));
            TestData.LicenceZip(licences, TestData.Licence(1234, 6, CyvizaProductCode.WERT, new DateTime(2026, 5, 1)));
            CloudCredential = Path.Combine(Served, InstallerConsts.CodeMeterCloudSubFolder, "1234_5", "140-3000001_credentials.zip");
            Directory.CreateDirectory(Path.GetDirectoryName(CloudCredential));
            File.WriteAllBytes(CloudCredential, new byte[] { 1, 2, 3, 4, 5 });

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Binding port 0 lets the system choose a free port, and the listener is stopped right
            // away so the service can bind it.
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            // point the Downloader at it as the README says, in a registry-stand-in store of its own
            var registry = Path.Combine(Root, "registry");
            Environment = new Dictionary<string, string> { ["CYVIZA_REGISTRY_ROOT"] = registry };
            var script = new ProcessStartInfo("bash") { RedirectStandardOutput = true };
            // The script is found under stubs in the repository root and is given the chosen port.
            script.ArgumentList.Add(Path.Combine(repositoryRoot(), "stubs", "UpdateService", "use-stand-in.sh"));
            script.ArgumentList.Add(port.ToString());
            script.Environment["CYVIZA_REGISTRY_ROOT"] = registry;
            using (var pointing = Process.Start(script))
                pointing.WaitForExit();

            var startInfo = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
            foreach (var arg in new[] { Path.Combine(AppContext.BaseDirectory, "Cyviza.UpdateService.StandIn.dll"), port.ToString(), Served, User, Password })
                startInfo.ArgumentList.Add(arg);
            startInfo.Environment["CYVIZA_REGISTRY_ROOT"] = registry;
            _service = Process.Start(startInfo);
            // Blocks until the service writes its first line, so no test reaches it before it is
            // listening.
            _service.StandardOutput.ReadLine(); // "... listening on ..."
        }

        public string Root { get; }

        public string Served { get; }

        public string CloudCredential { get; }

        public IDictionary<string, string> Environment { get; }

        /// <summary>
        /// The password defaults to the one the service was started with.
        /// </summary>
        public (int ExitCode, string Output) RunDownloader(string target, string password = Password)
        {
            return Downloader.Run(Environment, "/user:" + User, "/pass:" + password, "/target:" + target);
        }

        private static string repositoryRoot()
        {
            var folder = AppContext.BaseDirectory;
            // Walks up from the build output folder until one holding Cyviza.sln is found.
            while (!File.Exists(Path.Combine(folder, "Cyviza.sln")))
                folder = Path.GetDirectoryName(folder);
            return folder;
        }

        public virtual void Dispose()
        {
            // Waiting for the killed process to end keeps it from still using the served folder
            // when Root is deleted.
            _service.Kill();
            _service.WaitForExit();
            Directory.Delete(Root, true);
        }
    }
}
