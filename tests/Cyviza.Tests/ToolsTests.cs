using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Autofac;
using Cyviza.Common.Installation;
using Cyviza.Common.Installation.ControlCenterService;
using Cyviza.Common.Installation.ExternalTools;
using Cyviza.Common.Installation.Licencing.CodeMeter;
using Xunit;

namespace Cyviza.Tests
{
    /// <summary> External tools, the CodeMeter helpers and the ControlCenter service client. </summary>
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
        public void LaunchesEachExternalToolsOwnProgramAndRefusesOneThatDoesNot()
        {
            var basiskomponenten = Path.Combine(_library.InstallRoot, "Basiskomponenten");
            Directory.CreateDirectory(basiskomponenten);
            var programs = new[] { "CyvizaCCGui_x86.exe", "Cyviza_Fernwartung.exe", "Cyviza_Praesentation.exe" };
            foreach (var program in programs)
            {
                // The script touches "<program>.started" beside itself, so each launch leaves a
                // marker file.
                File.WriteAllText(Path.Combine(basiskomponenten, program), "#!/bin/sh\ntouch \"$0.started\"\n");
                // The execute bit lets the script be started directly. SetUnixFileMode throws on
                // Windows.
                File.SetUnixFileMode(Path.Combine(basiskomponenten, program), UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            }

            using (var container = _library.Container(ItemSource.Disabled))
            {
                // Autofac hands out a factory that gives the tool object for each ExternalTool
                // value.
                var tools = container.Resolve<Func<ExternalTool, ExternalToolBase>>();
                var launched = new[] { ExternalTool.ComponentChecker, ExternalTool.RemoteControl, ExternalTool.Presentation };
                for (var i = 0; i < launched.Length; i++)
                {
                    Assert.True(tools(launched[i]).CanLaunch());
                    using (var process = tools(launched[i]).Launch())
                        process.WaitForExit();
                    Assert.True(File.Exists(Path.Combine(basiskomponenten, programs[i] + ".started")));
                    // The count rises by exactly one each time, so a launch starts only its own
                    // program.
                    Assert.Equal(i + 1, Directory.GetFiles(basiskomponenten, "*.started").Length);
                }

                // No program was written for this tool, so it cannot launch and Launch throws.
                Assert.False(tools(ExternalTool.FileTransferManager).CanLaunch());
                Assert.Throws<Exception>(() => tools(ExternalTool.FileTransferManager).Launch());
            }
        }

        [Fact]
        public void CloudContainerStatusIsNotFoundWithoutCodeMeterAndEachStatusHasItsText()
        {
            // With no CodeMeter runtime present, the cloud container is reported as not found. A
            // container built from the "3-1234" text gives OtherError.
            Assert.Equal(CmCloudContainerStatus.ContainerNotFound, CmHelper.GetCloudContainerStatus(new CmContainerInfo(CmContainerType.Cloud, 3000001)));
            Assert.Equal(CmCloudContainerStatus.OtherError, CmHelper.GetCloudContainerStatus(new CmContainerInfo("3-1234")));

            var texts = Enum.GetValues<CmCloudContainerStatus>().Select(CmCloudContainerStatusRes.GetString).ToList();
            Assert.All(texts, text => Assert.False(string.IsNullOrEmpty(text)));
            // Every status has a non-empty text, and no two statuses share one.
            Assert.Equal(texts.Count, texts.Distinct().Count());
        }

        [Fact]
        public void ControlCenterServiceClientIsAChannelToTheLocalServicePort()
        {
            // The key's backslashes become folder separators in the store.
            var serviceKey = Path.Combine(_library.Environment["CYVIZA_REGISTRY_ROOT"], "HKEY_LOCAL_MACHINE", InstallerConsts.ControlCenterServiceRegistryKey.Replace('\\', '/'));
            foreach (var port in new[] { InstallerConsts.ControlCenterServiceDefaultPort, 12345 })
            {
                // The first pass uses the default port with no Port value stored. The second pass
                // writes 12345 as the Port value.
                if (port != InstallerConsts.ControlCenterServiceDefaultPort)
                {
                    Directory.CreateDirectory(serviceKey);
                    File.WriteAllText(Path.Combine(serviceKey, "Port"), port.ToString());
                }
                using (var container = _library.Container(ItemSource.Disabled))
                {
                    var service = (IClientChannel)container.Resolve<IControlCenterService>();
                    Assert.Equal(new Uri($"net.tcp://localhost:{port}/CyvizaControlCenterService_v2"), service.RemoteAddress.Uri);
                    var channelFactory = (ICommunicationObject)service.GetProperty<IChannelFactory>();
                    // Aborting the channel also closes its factory, so no factory stays open after
                    // each resolve.
                    service.Abort();
                    Assert.Equal(CommunicationState.Closed, channelFactory.State);
                }
            }
            // The Port value is removed so that later tests get the default port. Reset does not
            // touch the registry store.
            Directory.Delete(serviceKey, true);
        }
    }
}
