/*
 * Manages licences, with reloading supported through IReloadable. Activation picks a hardlock by
 * HardlockNumber, and queries look up licences and states by CyvizaProductCode. Hardlock data can
 * be fetched singly by number or as a whole sequence.
 */
using System.Collections.Generic;

namespace Cyviza.Common.Installation.Licencing
{
   public interface ILicenceDataManager : IReloadable
   {
      /// <summary>
      /// The all-products variant needs only the hardlock number. ActivateLicence also takes a
      /// product code.
      /// </summary>
      void ActivateAllLicences(HardlockNumber hardlockToActivate);

      void ActivateLicence(HardlockNumber hardlockToActivate, CyvizaProductCode productCode);

		void DeactivateLicence(CyvizaProductCode productCode);
      
      ProductLicenceInfo GetActiveLicence(CyvizaProductCode productCode);

      IEnumerable<ProductLicenceInfo> GetActiveLicences();

      LicenceState GetCurrentLicenceState(CyvizaProductCode productCode);

      IEnumerable<ProductLicenceInfo> GetLicenceInfosForInstalledProduct(CyvizaProductCode productCode);

      HardlockData GetHardlockData(HardlockNumber hardlockNumber);

      IEnumerable<HardlockData> GetHardlockDatas();
   }

}
