/*
 * Yields both the general MsiProductInfo and the CyvizaMsiProductInfo form.
 */
namespace Cyviza.Common.Installation.WindowsInstaller
{
   public interface IMsiFileProductInfoProvider
   {
      MsiProductInfo GetMsiProductInfo();

      CyvizaMsiProductInfo GetCyvizaMsiProductInfo();
   }

}
