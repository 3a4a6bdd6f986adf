namespace Cyviza.Common.Installation.Licencing.CodeMeter
{
    using Cyviza.Common.Installation.Properties;

    /// <summary>
    /// Provides resource String representations of <see cref="CmCloudContainerStatus"/> enum elements
    /// </summary>
    public static class CmCloudContainerStatusRes
    {
        /// <summary>
        /// Returns the String representation of a <see cref="CmCloudContainerStatus"/> element
        /// </summary>
        /// <param name="status">Cloud container status to map</param>
        /// <returns>Resource String matching the container status</returns>
        public static string GetString(CmCloudContainerStatus status)
        {
            // OtherError, and any value with no case (including numbers cast to the enum), falls
            // through to the generic CloudLicenceError text.
            switch (status)
            {
                case CmCloudContainerStatus.Connected:

                    return Resources.CloudLicenceReady;

                case CmCloudContainerStatus.InvalidCredentials:

                    return Resources.CloudLicenceErrorInvalidCredentials;

                case CmCloudContainerStatus.Deactivated:

                    return Resources.CloudLicenceErrorDeactivated;
                case CmCloudContainerStatus.ContainerNotFound:

                    return Resources.CloudLicenceErrorContainerNotFound;
                // OtherError shares the default branch, so a status added later without its own
                // case still maps to a message, never to null.
                case CmCloudContainerStatus.OtherError:
                default:

                    return Resources.CloudLicenceError;
            }
        }
    }
}
