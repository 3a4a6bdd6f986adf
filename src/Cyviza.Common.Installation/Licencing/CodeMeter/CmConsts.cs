/*
 * Holds a compile-time constant. Because it is const, its value is copied into every caller at
 * build time.
 */
namespace Cyviza.Common.Installation.Licencing.CodeMeter
{

   public static class CmConsts
   {
		public const int CyvizaFirmCode = 0;	
   }
}
