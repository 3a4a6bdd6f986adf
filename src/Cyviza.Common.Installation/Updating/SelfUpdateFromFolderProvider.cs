/*
 * Offers the ControlCenter MSI found in a shared folder's setups folder as a self-update: it
 * reports that package's version and opens the file for streaming. The path is fixed in the
 * constructor, and each method checks at call time that the file exists, returning null when it
 * does not.
 */
using System;
using System.IO;

using Autofac.Features.OwnedInstances;

using Cyviza.Common.Installation.WindowsInstaller;
using Cyviza.Common.WCF;

namespace Cyviza.Common.Installation.Updating
{
    /// <summary> Offers the ControlCenter setup found in the Setups folder of a shared folder. </summary>
    public class SelfUpdateFromFolderProvider : ISelfUpdateProvider
    {
        private readonly string _selfSetupFile;

        private readonly Func<WcfFileTransfer> _fileTransferFactory;
        private readonly Func<string, Owned<MsiFileProductInfoProvider>> _productInfoProviderFactory;

        public SelfUpdateFromFolderProvider(
            string sharedFolder,
            Func<WcfFileTransfer> fileTransferFactory,
            Func<string, Owned<MsiFileProductInfoProvider>> productInfoProviderFactory)
        {
            _fileTransferFactory = fileTransferFactory;
            _productInfoProviderFactory = productInfoProviderFactory;

            _selfSetupFile = Path.Combine(sharedFolder, InstallerConsts.SetupsFolderName, InstallerHelper.GetMsiFileName(CyvizaProductCode.ControlCenter));
        }

        public Version GetAvailableSelfVersion()
        {
            if (!File.Exists(_selfSetupFile))
            {
                return null;
            }

            // Disposing the Owned wrapper at the end of the using releases the provider together
            // with its dependencies.
            using (var provider = _productInfoProviderFactory(_selfSetupFile))
            {
                return provider.Value.GetMsiProductInfo().Version;
            }
        }

        public WcfFileTransfer GetSelfDownloader()
        {
            if (!File.Exists(_selfSetupFile))
            {
                return null;
            }

            var fileTransfer = _fileTransferFactory();
            fileTransfer.RemoteFileName = _selfSetupFile;
            // The stream opened here belongs to the returned transfer; disposing the transfer
            // closes it.
            fileTransfer.TransferStream = File.OpenRead(_selfSetupFile);
            // The length travels as a header so the receiver can compute progress percentages.
            fileTransfer.StreamLength = fileTransfer.TransferStream.Length;
            return fileTransfer;
        }
    }
}
