/*
 * A ushort-backed enum with explicit, non-contiguous values 3, 130 and 140. Casting any other
 * number gives an unnamed value.
 */
namespace Cyviza.Common.Installation.Licencing.CodeMeter
{
   public enum CmContainerType : ushort
   {
      Dongle = 3,
      ActLicense = 130,
      Cloud = 140

   }
   
}
