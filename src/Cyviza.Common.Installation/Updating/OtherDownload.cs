/*
 * Holds a single member, PriceList, which is value zero.
 */
namespace Cyviza.Common.Installation.Updating
{
   public enum OtherDownload
   {
      PriceList,

   }
}
