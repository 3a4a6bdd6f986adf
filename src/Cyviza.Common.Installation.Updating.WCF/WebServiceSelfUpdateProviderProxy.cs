/*
 * Serves self-update lookups by forwarding each call to a fresh self-update service instance from
 * an Autofac Owned factory. Each call creates its own instance and disposes it when the using
 * block ends, so the proxy keeps no connection between calls.
 */
using Autofac.Features.OwnedInstances;
using Cyviza.Common.WCF;
using System;

namespace Cyviza.Common.Installation.Updating.WCF
{
    public class WebServiceSelfUpdateProviderProxy : ISelfUpdateProvider, IDisposable
    {
        #region Member variables

        private readonly Func<Owned<IUpdatesProviderSelfUpdateService>> _wcfSelfUpdateServiceFactory;
        private bool disposed;

        #endregion Member variables

        public WebServiceSelfUpdateProviderProxy(Func<Owned<IUpdatesProviderSelfUpdateService>> wcfSelfUpdateServiceFactory)
        {
            _wcfSelfUpdateServiceFactory = wcfSelfUpdateServiceFactory;
        }

        #region Implementation of ISelfUpdateProvider

        public Version GetAvailableSelfVersion()
        {
            // Disposing the Owned wrapper releases the service instance together with the lifetime
            // scope the container created for it.
            using (var lifetime = _wcfSelfUpdateServiceFactory())
            {
                var selfUpdateService = lifetime.Value;
                return selfUpdateService.GetAvailableSelfVersion();
            }
        }

        public WcfFileTransfer GetSelfDownloader()
        {
            using (var lifetime = _wcfSelfUpdateServiceFactory())
            {
                var selfUpdateService = lifetime.Value;
                return selfUpdateService.GetSelfDownloader();
            }
        }

        /// <summary>
        /// No service instance is held, so disposal only records that it happened; a second call
        /// returns at once.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposed)
                return;

            disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
