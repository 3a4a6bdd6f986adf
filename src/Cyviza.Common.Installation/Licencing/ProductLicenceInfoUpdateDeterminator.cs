/*
 * Selects candidate licences that replace an existing licence for the same product, protection
 * interface and hardlock number with a newer licence file.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Cyviza.Common.Extensions;

namespace Cyviza.Common.Installation.Licencing
{
    public class ProductLicenceInfoUpdateDeterminator
    {
        /// <summary>
        /// An iterator: nothing runs until the result is enumerated, and each enumeration searches
        /// again.
        /// </summary>
        public IEnumerable<ProductLicenceInfo> GetUpdates(IEnumerable<ProductLicenceInfo> currentItems, IEnumerable<ProductLicenceInfo> updatingCandidates)
        {
            foreach(var updatingCandidate in updatingCandidates)
            {
                // A candidate without such a match gets a null currentItem and is never returned.
                // Unlike in HardlockUpdateDeterminator, new licences are not updates here.
                var currentItem = currentItems.FirstOrDefault((item) => item.CyvizaProductCode == updatingCandidate.CyvizaProductCode && item.LicenceProtectionInterface == updatingCandidate.LicenceProtectionInterface && item.HardlockNumber.Equals(updatingCandidate.HardlockNumber));
                if(IsUpdate(currentItem, updatingCandidate))
                    yield return updatingCandidate;
            }
        }

        public bool IsUpdate(ProductLicenceInfo currentItem, ProductLicenceInfo updatingCandidate)
        {
            // IsUpdate alone does not compare the protection interface; GetUpdates adds that
            // condition.
            if(currentItem == null || updatingCandidate == null)
                return false;
            if(currentItem.CyvizaProductCode != updatingCandidate.CyvizaProductCode)
                return false;
            if(currentItem.HardlockNumber.Equals(updatingCandidate.HardlockNumber) == false)
                return false;
            // Relies on IsOlderThan to decide that the current file was created before the
            // candidate's.
            if(currentItem.LicenceFileCreated.IsOlderThan(updatingCandidate.LicenceFileCreated))
                return true;

            return false;
        }
    }
}
