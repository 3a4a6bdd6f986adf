/*
 * Flags enum whose states can combine, so Outdated | UpdateAvailable gives 4 + 32 = 36. Undefined
 * is zero, so HasFlag(Undefined) is true for every value.
 */
using System;

namespace Cyviza.Common.Installation.Licencing
{
   [Flags]
   public enum LicenceState
   {
      Undefined = 0,
      NoneActive = 1 << 0,
      UnknownActive = 1 << 1,
      Outdated = 1 << 2,
      UpToDate = 1 << 3,
      Expired = 1 << 4,
      UpdateAvailable = 1 << 5,
      ProgramRunning = 1 << 6,
      NoLicencesAvailable = 1 << 7
   }
}
