/*
 * Abstracts a source that yields a sequence of HardlockData items.
 */
using System.Collections.Generic;


namespace Cyviza.Common.Installation.Licencing
{
   public interface IHardlockDatasProvider
   {
      IEnumerable<HardlockData> GetHardlockDatas();
   }

}
