/*
 * Abstracts a source of CyvizaMsiProductInfo sequences.
 */
using System.Collections.Generic;

namespace Cyviza.Common.Installation.WindowsInstaller
{
   public interface ICyvizaMsiProductInfosProvider
   {
      IEnumerable<CyvizaMsiProductInfo> GetProducts();
   }
}
