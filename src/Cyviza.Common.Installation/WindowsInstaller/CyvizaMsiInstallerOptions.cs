namespace Cyviza.Common.Installation.WindowsInstaller
{
    public class CyvizaMsiInstallerOptions
    {
        /// <summary>
        /// False makes MsiProductInstaller pass SKIPDESKTOPLINK=1; true passes it empty.
        /// </summary>
        public bool CreateDesktopLink { get; set; }
        /// <summary>
        /// If not null, installation folder will be set accordingly
        /// </summary>
        public string DefaultTargetDirOverride { get; set; }
    }
}
