using System.Collections.Generic;
using System.Linq;

namespace Cyviza.Common.Comparison
{
    public class EnumerableComparer
    {
        /// <summary>
        /// Multiset equality: same items with the same counts, order ignored. E.g. {a,a,b} vs
        /// {b,a,a} is true; {a,b} vs {a,a} is false. Null items throw as dictionary keys.
        /// </summary>
        public static bool AreEqual<T>(IEnumerable<T> list1, IEnumerable<T> list2)
        {
            var occurList1 = new Dictionary<T, int>();

            //Dictionary with all the objects in first list
            foreach (T obj in list1)
            {
                if (occurList1.ContainsKey(obj))
                    occurList1[obj]++;
                else
                    occurList1.Add(obj, 1);
            }

            //Check the elments from the second list with objects from the dictionary
            foreach (T obj in list2)
            {
                // An unseen item fails here; extra copies show up as negative counts below.
                if (occurList1.ContainsKey(obj))
                    occurList1[obj]--;
                else
                    return false;
            }


            //Test if all the objects had the same count in the occurrence list
            return occurList1.Values.All(c => c == 0);
        }
    }
}
