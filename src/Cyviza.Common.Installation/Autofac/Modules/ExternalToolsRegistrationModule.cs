/*
 * Maps each ExternalTool key to a launcher object whose Executable lies under the Basiskomponenten
 * install directory, and registers a Func that turns a key into its launcher. RemoteControl and
 * Presentation get TeamViewerLauncher instances, ComponentChecker and FileTransferManager plain
 * ExternalToolBase ones, all exposed as ExternalToolBase.
 */
using System;
using System.IO;

using Autofac;

using Cyviza.Common.Installation.ExternalTools;

namespace Cyviza.Common.Installation.Autofac.Modules
{
    public class ExternalToolsRegistrationModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // Read once when the module loads; a later change of install directory is not seen by
            // these registrations.
            string basiskomponentenRoot = InstallerHelper.GetProductInstallDir(CyvizaProductCode.Basiskomponenten);

            builder.Register(c =>
        new ExternalToolBase
        {
            Executable = Path.Combine(basiskomponentenRoot, "CyvizaCCGui_x86.exe")
        }
        )
                .Keyed<ExternalToolBase>(ExternalTool.ComponentChecker);

            builder.Register(c =>
        new ExternalToolBase
        {
            Executable = Path.Combine(basiskomponentenRoot, "Dateitransfer-Manager\\FTMClient.exe")
        }
        )
                .Keyed<ExternalToolBase>(ExternalTool.FileTransferManager);

            builder.Register(c =>
        new TeamViewerLauncher
        {
            Executable = Path.Combine(basiskomponentenRoot, "Cyviza_Fernwartung.exe")
        }
        )
                .Keyed<ExternalToolBase>(ExternalTool.RemoteControl);

            builder.Register(c =>
        new TeamViewerLauncher
        {
            Executable = Path.Combine(basiskomponentenRoot, "Cyviza_Praesentation.exe")
        }
        )
                .Keyed<ExternalToolBase>(ExternalTool.Presentation);

            builder.Register(delegate(IComponentContext c)
                {
                    // The context passed into the lambda may only be used during this resolve, so
                    // a fresh IComponentContext is captured for later calls to the Func.
                    IComponentContext context = c.Resolve<IComponentContext>();
                    // A key with no registration makes ResolveKeyed throw.
                    return new Func<ExternalTool, ExternalToolBase>(key => context.ResolveKeyed<ExternalToolBase>(key));
                }
            );
        }
    }
}
