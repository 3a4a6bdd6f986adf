/*
 * Uses dates to decide whether a product build may be installed under a licence, and whether a
 * licence still allows the product to run.
 */
using System;
using NLog;
using Cyviza.Common.Extensions;

namespace Cyviza.Common.Installation.Licencing
{
	public static class LicenceExpirationChecker
	{
		private static readonly TimeSpan TOLERANCE = TimeSpan.FromDays(30);
		private static readonly Logger   _log      = LogManager.GetCurrentClassLogger();

        public static bool CanInstallProduct(DateTime productBuilt, DateTime WVEnde, DateTime ablaufDatum)
        {
            // DateTime.MaxValue means no expiry date is set (see
            // ProductLicenceInfo.LicenceExpirationDate). Otherwise the expiry date alone decides
            // and WVEnde is ignored.
            if(ablaufDatum != DateTime.MaxValue)
                return productBuilt.IsOlderThan(ablaufDatum);
            
            return CanInstallProduct(productBuilt, WVEnde);
        }

        private static bool CanInstallProduct(DateTime productBuilt, DateTime WVEnde)
        {
            // WVEnde is extended by 30 days, so a build dated up to 30 days after it can still
            // pass IsOlderThan.
            var WVEndeWithTolerance = WVEnde + TOLERANCE;
            var canInstall = productBuilt.IsOlderThan(WVEndeWithTolerance);

            _log.Debug("Product built: {0}, WVEnde: {1}, Tolerance: {2} days, WVEndeWithTolerance: {3}, canInstall: {4}", productBuilt, WVEnde, TOLERANCE.TotalDays, WVEndeWithTolerance, canInstall);
            return canInstall;
        }

        public static bool CanRunProduct(DateTime ablaufDatum)
        {
            // Compares against the local clock at the moment of the call.
            var canRun = ablaufDatum.IsYoungerThan(DateTime.Now);
            _log.Debug("AblaufDatum: {0}, CanRun: {1}", ablaufDatum, canRun);
            return canRun;
        }
	}
}
