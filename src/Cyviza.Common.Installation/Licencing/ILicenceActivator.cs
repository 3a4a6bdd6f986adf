/*
 * Activates licence data for a product code or deactivates by product code alone.
 */
namespace Cyviza.Common.Installation.Licencing
{
	public interface ILicenceActivator
	{
		void ActivateLicence(HardlockData licenceData, CyvizaProductCode productCode);

		void DeactivateLicence(CyvizaProductCode productCode);
	}

}
