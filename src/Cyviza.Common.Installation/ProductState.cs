/*
 * Gathers, for one product code, the infos found in each source plus its licence infos, and
 * derives a summary installation state from them.
 */
using System;
using System.Collections.Generic;
using Cyviza.Common.Installation.Licencing;
using System.Runtime.Serialization;

namespace Cyviza.Common.Installation
{
	/// <summary> Represents the installation state of a Cyviza product. </summary>
	[Serializable,
	 DataContract]
	public class ProductState
	{
		/// <summary> New ProductState. </summary>
		public ProductState(CyvizaProductCode cyvizaProductCode)
		{
			CyvizaProductCode = cyvizaProductCode;

			ProductLicenceInfos = new List<ProductLicenceInfo>();
		}

		[DataMember]
		public CyvizaProductCode CyvizaProductCode { get; set; }

		/// <summary>
		/// Computed on every read and not a data member, so it is rebuilt from the infos after
		/// deserialization. Only the installed and remote-updating infos count: installed with an
		/// update gives RemoteUpdateAvailable, installed without one gives UpToDate, and not
		/// installed gives NotInstalled, whatever the cached or known infos hold.
		/// </summary>
		public ProductInstallationState ProductInstallationState
		{
			get
			{
				ProductInstallationState pis = ProductInstallationState.Undefined;

				if (InstalledProductInfo != null)
				{
					if (RemoteUpdatingProductInfo != null)
						pis |= ProductInstallationState.RemoteUpdateAvailable;
					else pis |= ProductInstallationState.UpToDate;
				}
				else
				{
					pis |= ProductInstallationState.NotInstalled;
				}

				return pis;
			}
		}

		[DataMember]
		public CyvizaMsiProductInfo KnownProductInfo { get; set; }

		[DataMember]
		public CyvizaMsiProductInfo InstalledProductInfo { get; set; }

		[DataMember]
		public CyvizaMsiProductInfo CachedProductInfo { get; set; }

		[DataMember]
		public CyvizaMsiProductInfo RemoteProductInfo { get; set; }

		[DataMember]
		public CyvizaMsiProductInfo RemoteUpdatingProductInfo { get; set; }

		[DataMember]
		public List<ProductLicenceInfo> ProductLicenceInfos { get; set; }
	}
}
