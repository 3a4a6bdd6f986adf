using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using Autofac;
using Cyviza.Common.Installation;
using Cyviza.Common.Installation.ControlCenterService;
using Cyviza.Common.Installation.ExternalTools;
using Cyviza.Common.Installation.Licencing.CodeMeter;
using Xunit;

namespace Cyviza.Tests
{
    /// <summary> Jobs 12 and 13: external tools, the CodeMeter helpers and the ControlCenter service client. </summary>
    [Collection("Library")]
    public class ToolsTests
    {
        private readonly LibraryFixture _library;

        public ToolsTests(LibraryFixture library)
        {
            _library = library;
            _library.Reset();
        }

        [Fact]
        public void LaunchesAnExternalToolThatExistsAndRefusesOneThatDoesNot()
        {
            var componentChecker = Path.Combine(_library.InstallRoot, "Basiskomponenten", "CyvizaCCGui_x86.exe");
            Directory.CreateDirectory(Path.GetDirectoryName(componentChecker));
            File.WriteAllText(componentChecker, "#!/bin/sh\ntouch launched\n");
            File.SetUnixFileMode(componentChecker, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);

            using (var container = _library.Container(ItemSource.Disabled))
            {
                var tools = container.Resolve<Func<ExternalTool, ExternalToolBase>>();
                using (var process = tools(ExternalTool.ComponentChecker).Launch())
                    process.WaitForExit();
                Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(componentChecker), "launched")));

                Assert.False(tools(ExternalTool.FileTransferManager).CanLaunch());
                Assert.Throws<Exception>(() => tools(ExternalTool.FileTransferManager).Launch());
            }
        }

        [Fact]
        public void CloudContainerStatusIsNotFoundWithoutCodeMeterAndEachStatusHasItsText()
        {
            Assert.Equal(CmCloudContainerStatus.ContainerNotFound, CmHelper.GetCloudContainerStatus(new CmContainerInfo(CmContainerType.Cloud, 3000001)));
            Assert.Equal(CmCloudContainerStatus.OtherError, CmHelper.GetCloudContainerStatus(new CmContainerInfo("3-1234")));

            var texts = Enum.GetValues<CmCloudContainerStatus>().Select(CmCloudContainerStatusRes.GetString).ToList();
            Assert.All(texts, text => Assert.False(string.IsNullOrEmpty(text)));
            Assert.Equal(texts.Count, texts.Distinct().Count());
        }

        [Fact]
        public void ControlCenterServiceClientIsAChannelToTheLocalServicePort()
        {
            var serviceKey = Path.Combine(_library.Environment["CYVIZA_REGISTRY_ROOT"], "HKEY_LOCAL_MACHINE", InstallerConsts.ControlCenterServiceRegistryKey.Replace('\\', '/'));
            foreach (var port in new[] { InstallerConsts.ControlCenterServiceDefaultPort, 12345 })
            {
                if (port != InstallerConsts.ControlCenterServiceDefaultPort)
                {
                    Directory.CreateDirectory(serviceKey);
                    File.WriteAllText(Path.Combine(serviceKey, "Port"), port.ToString());
                }
                using (var container = _library.Container(ItemSource.Disabled))
                {
                    var service = (IClientChannel)container.Resolve<IControlCenterService>();
                    Assert.Equal(new Uri($"net.tcp://localhost:{port}/CyvizaControlCenterService_v2"), service.RemoteAddress.Uri);
                    service.Abort();
                }
            }
            Directory.Delete(serviceKey, true);
        }
    }
}
