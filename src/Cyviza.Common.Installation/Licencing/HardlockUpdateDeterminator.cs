/*
 * Picks from the candidate hardlock data those that are new, or newer than the known data with the
 * same hardlock number.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Cyviza.Common.Installation.Licencing
{
    public class HardlockUpdateDeterminator
    {
        public IEnumerable<HardlockData> GetUpdates(IEnumerable<HardlockData> currentItems, IEnumerable<HardlockData> updatingCandidates)
        {
            var result = new ConcurrentBag<HardlockData>();

            // Candidates are checked in parallel, so the result order has nothing to do with the
            // input order, and currentItems is enumerated from several threads at once.
            Parallel.ForEach(updatingCandidates, updatingCandidate =>
            {
                var currentItem = currentItems.FirstOrDefault(item => item.HardlockNumber.Equals(updatingCandidate.HardlockNumber));
                if(IsUpdate(currentItem, updatingCandidate))
                    result.Add(updatingCandidate);
            });

            return result;
        }

        public bool IsUpdate(HardlockData currentItem, HardlockData updatingCandidate)
        {
            if(updatingCandidate == null)
                return false;
            // A candidate with no matching current item counts as an update, so hardlocks not seen
            // before are always returned.
            if(currentItem == null)
                return true;
            if(currentItem.HardlockNumber.Equals(updatingCandidate.HardlockNumber) == false)
                return false;
            // Only a strictly later creation time wins; equal times are not an update.
            if(currentItem.HardlockFileCreated < updatingCandidate.HardlockFileCreated)
                return true;

            return false;
        }
    }
}
