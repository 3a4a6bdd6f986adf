/*
 * Values are implicit, counting from 0 in declaration order. Inserting a member mid-list shifts
 * every later number.
 */
namespace Cyviza.Common.Installation.Prerequisites
{
   public enum PrerequisiteItem
   {
      Basiskomponenten,
		AccessDatabaseEngine2010x64,

		VB6SP6Runtime,

		VC80x86,

		VC90x86,

		LegacyHardlockDrivers,

		VC140x64,

		HardlockSysLegacyHLDriver, 

		VC140x86,

		CodeMeterRuntime

	}
}
