/*
 * Builds per-product folder paths under a Windows special folder, placing each product's
 * installation folder name beneath a shared install root folder name.
 */
using System;
using System.IO;

namespace Cyviza.Common.Installation
{
	public static class ProductFolders
	{
		public static string GetCommonAppDataFolder(CyvizaProductCode product)
		{
			return 
				getProductFolder(product,
					Environment.SpecialFolder.CommonApplicationData);
		}

		public static string GetCommonDocumentsFolder(CyvizaProductCode product)
		{
			return getProductFolder(product,
				Environment.SpecialFolder.CommonDocuments);
		}

		public static string GetUserDocumentsFolder(CyvizaProductCode product)
		{
			return getProductFolder(product,
				Environment.SpecialFolder.Personal);
		}

		public static string GetUserAppDataFolder(CyvizaProductCode product)
		{
			return getProductFolder(product,
				Environment.SpecialFolder.ApplicationData);
		}

		/// <summary>
		/// All four public getters funnel here; for example the user app-data variant yields the
		/// ApplicationData folder, then the shared root name, then the product's folder name.
		/// </summary>
		private static string getProductFolder(CyvizaProductCode product, Environment.SpecialFolder specialFolder)
		{
			return Path.Combine(Environment.GetFolderPath(specialFolder),
				InstallerConsts.InstallRootFolderName,
				ProductConstsDictionary.Get(product).InstallationFolderName);
		}
	}
}
