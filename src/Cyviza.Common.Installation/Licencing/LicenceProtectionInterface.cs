/*
 * Flags enum whose bits combine, so Sentinel | CodeMeter gives 1 + 2 = 3.
 */
using System;

namespace Cyviza.Common.Installation.Licencing
{
   [Flags]
   public enum LicenceProtectionInterface
   {
      None = 0,
      Sentinel = 1 << 0,
      CodeMeter = 1 << 1
   }
}
