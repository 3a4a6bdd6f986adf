using System;
using System.IO;
using Autofac;
using Cyviza.Common.Autofac.Modules;
using Cyviza.Common.Installation;
using Cyviza.Common.Installation.Autofac.Modules;
using Cyviza.Common.Installation.Configuration;
using Cyviza.Common.Installation.Updating.WCF;
using Xunit;

namespace Cyviza.Tests
{
    /// <summary>
    /// The libraries as the ControlCenter starts them: a container of the same modules as Program.buildContainer,
    /// the registry stand-in's store (install root, web service overrides) and the Windows Installer stand-in's store
    /// in temporary folders, the update web service stand-in running. The repository lies where InstallerConsts says.
    /// </summary>
    public class LibraryFixture : UpdateServiceFixture
    {
        public LibraryFixture()
        {
            InstallRoot = Path.Combine(Root, "install");
            var registry = Environment["CYVIZA_REGISTRY_ROOT"];
            var cyvizaKey = Path.Combine(registry, "HKEY_LOCAL_MACHINE", "Software", "Cyviza");
            Directory.CreateDirectory(cyvizaKey);
            // Each registry value is a file named after the value, inside a folder per key. The
            // library reads the install root from here.
            File.WriteAllText(Path.Combine(cyvizaKey, InstallerHelper.InstallRootRegistryValueName), InstallRoot);
            // Set for the whole process, so library code running inside the tests reads the same
            // store as the child processes.
            System.Environment.SetEnvironmentVariable("CYVIZA_REGISTRY_ROOT", registry);
            System.Environment.SetEnvironmentVariable("CYVIZA_MSI_STORE", Path.Combine(Root, "msi"));
        }

        public string InstallRoot { get; }

        public IContainer Container(ItemSource source, string sharedFolder = "")
        {
            var builder = new ContainerBuilder();
            builder.RegisterAssemblyModules(typeof(PersisterRegistrationModule).Assembly,
                typeof(ConfigurationRegistrationModule).Assembly,
                typeof(WcfUpdatingRegistrationModule).Assembly);

            var conf = new UpdateSourceConfiguration { Source = source, SharedFolderUrl = sharedFolder };
            conf.WebServiceCredential.UserName = User;
            conf.WebServiceCredential.Password = Password;
            builder.RegisterInstance(conf).As<UpdateSourceConfiguration>();
            return builder.Build();
        }

        /// <summary> Empties the repository, the install root, the installed products and the licence files seen before. </summary>
        public void Reset()
        {
            // The registry store is left alone, so the install root and the web service overrides
            // survive every Reset.
            foreach (var folder in new[] { InstallerConsts.RepositoryRootPath, InstallRoot, Path.Combine(Root, "msi") })
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            if (File.Exists(InstallerConsts.LicenceFilesSeenBeforeFilePathV1))
                File.Delete(InstallerConsts.LicenceFilesSeenBeforeFilePathV1);
        }

        public override void Dispose()
        {
            // The repository and the seen-before file lie where InstallerConsts says. Deleting
            // Root in base.Dispose does not reach them on its own.
            Reset();
            base.Dispose();
        }
    }

    [CollectionDefinition("Library")]
    public class LibraryCollection : ICollectionFixture<LibraryFixture>
    {
    }
}
