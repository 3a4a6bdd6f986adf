/*
 * Possible results of an eligibility check, with Eligible as the default zero.
 */
namespace Cyviza.Common.Installation.Updating
{
   public enum LicenceEligibility
   {
      Eligible,
      ActiveLicenceChangeRequired,
      LicenceUpdateRequired,
      NoEligibleLicenceAvailable
   }
}
