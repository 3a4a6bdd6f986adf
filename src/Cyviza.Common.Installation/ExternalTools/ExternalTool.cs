/*
 * Names the external tools as distinct enum values, numbered 0 to 3 in order.
 */
namespace Cyviza.Common.Installation.ExternalTools
{
   public enum ExternalTool
   {
      RemoteControl,
      Presentation,
      ComponentChecker,
      FileTransferManager 
   }
}
