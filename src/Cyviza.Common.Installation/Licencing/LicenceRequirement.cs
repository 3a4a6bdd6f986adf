/*
 * Two-state enum where Unlicenced is the default value zero.
 */
namespace Cyviza.Common.Installation.Licencing
{
   public enum LicenceRequirement
   {
      Unlicenced, LicenceRequired
   }
}
