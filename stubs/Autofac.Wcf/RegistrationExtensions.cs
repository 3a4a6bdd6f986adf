// Replacement for Autofac.Wcf's UseWcfSafeRelease (the package is not served here), written from its callers
// in WcfUpdatingRegistrationModule: a WCF channel is closed when its registration releases it, and aborted
// when it is faulted or closing it throws.
using System.ServiceModel;
using Autofac.Builder;

namespace Autofac.Integration.Wcf
{
    public static class RegistrationExtensions
    {
        public static IRegistrationBuilder<TLimit, TActivatorData, TRegistrationStyle>
            UseWcfSafeRelease<TLimit, TActivatorData, TRegistrationStyle>(
                this IRegistrationBuilder<TLimit, TActivatorData, TRegistrationStyle> registration)
        {
            return registration.OnRelease(instance => closeOrAbort(instance as ICommunicationObject));
        }

        private static void closeOrAbort(ICommunicationObject channel)
        {
            if (channel == null)
                return;

            if (channel.State == CommunicationState.Faulted)
            {
                channel.Abort();
                return;
            }

            try
            {
                channel.Close();
            }
            catch
            {
                channel.Abort();
            }
        }
    }
}
