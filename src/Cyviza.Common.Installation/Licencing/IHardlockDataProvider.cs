/*
 * Abstracts a source that yields one HardlockData per call.
 */
namespace Cyviza.Common.Installation.Licencing
{
   public interface IHardlockDataProvider
   {
      HardlockData GetHardlockData();
   }

}
