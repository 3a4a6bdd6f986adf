using System;
using Microsoft.Deployment.WindowsInstaller;

namespace Cyviza.Common.Installation.WindowsInstaller
{
	/// <summary> Retrieves installed product info by product upgrade code. Obtains
	/// some info from installed product and more info from the latest installer
	/// package determined by discovery. </summary>
	public class InstalledMsiProductInfoProvider : IMsiFileProductInfoProvider
	{
		public InstalledMsiProductInfoProvider(Guid msiUpgradeCode,
			Func<string, MsiFileProductInfoProvider> productInfoFromFileProviderFactory)
		{
			_msiUpgradeCode = msiUpgradeCode;

			_productInfoFromFileProviderFactory = productInfoFromFileProviderFactory;
		}

        /// <summary>
        /// Returns null when nothing with the upgrade code is installed. Otherwise it reads the
        /// installation's LocalPackage, the msi copy Windows Installer keeps for the installed
        /// product, rather than any newer package file.
        /// </summary>
        public MsiProductInfo GetMsiProductInfo()
        {
            // determine info about newly installed product (after install)
            ProductInstallation installation =
                InstallerHelper.GetLatestInstalledProduct(_msiUpgradeCode);

            if (installation == null)
                return null;

            var productInfoProvider = _productInfoFromFileProviderFactory.Invoke(installation.LocalPackage);

            var msiProductInfo = productInfoProvider.GetMsiProductInfo();

            // get the InstallDate value which is not stored in the msi file
            msiProductInfo.InstallDate = installation.InstallDate;

            return msiProductInfo;
        }

		/// <summary>
		/// Same as GetMsiProductInfo, but it also reads the Cyviza-specific properties from the
		/// local package.
		/// </summary>
		public CyvizaMsiProductInfo GetCyvizaMsiProductInfo()
		{
			// determine info about newly installed product (after install)
			ProductInstallation installation = 
				InstallerHelper.GetLatestInstalledProduct(_msiUpgradeCode);

			if (installation == null)
				return null;

			var productInfoProvider = _productInfoFromFileProviderFactory.Invoke(installation.LocalPackage);

			var cyvizaMsiProductInfo = productInfoProvider.GetCyvizaMsiProductInfo();

			// get the InstallDate value which is not stored in the msi file
			cyvizaMsiProductInfo.InstallDate = installation.InstallDate;

			return cyvizaMsiProductInfo;
		}

		private readonly Guid _msiUpgradeCode;

		private readonly Func<string, MsiFileProductInfoProvider> _productInfoFromFileProviderFactory;
	}
}
