/*
 * Outcomes of a cloud container check, with OtherError catching any remaining failure.
 */
namespace Cyviza.Common.Installation.Licencing.CodeMeter
{
   public enum CmCloudContainerStatus
   {
      Connected,
      InvalidCredentials,
      Deactivated,
      ContainerNotFound,
      OtherError
   }
}
