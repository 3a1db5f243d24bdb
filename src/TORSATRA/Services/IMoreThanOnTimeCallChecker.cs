/*
 * Duplicate detector: the first call with an id records it with the current time and returns
 * false. Later calls with the same id return true until that record is more than two minutes old
 * and gets pruned.
 */
using System;
using System.Collections.Generic;

namespace TORSATRA.Services
{
    public interface IMoreThanOnTimeCallChecker
    {
        bool IsMoreThanOneTime(string uniqueId);
    }
    
    public class MoreThanOnTimeCallChecker : IMoreThanOnTimeCallChecker
    {
        /// <summary>
        /// Ids and IdsTime are parallel lists, index for index, and the pruning loop relies on that
        /// pairing.
        /// </summary>
        public List<string> Ids { get; set; } = new List<string>();
        public List<DateTime> IdsTime { get; set; } = new List<DateTime>();
        public bool IsMoreThanOneTime(string uniqueId)
        {
            removeOlderThan2Min();
            if (Ids.Contains(uniqueId))
            {
                return true;
            }

            Ids.Add(uniqueId);
            IdsTime.Add(DateTime.Now);
            return false;
        }

        private void removeOlderThan2Min()
        {
            var dateTimeMin2 = DateTime.Now.AddMinutes(-2);
            // Walks backwards so that RemoveAt does not shift indexes still waiting to be checked.
            for (int i = IdsTime.Count - 1; i >= 0; i--)
            {
                var item = IdsTime[i];
                if (item < dateTimeMin2)
                {
                    IdsTime.RemoveAt(i);
                    Ids.RemoveAt(i);
                }
            }
        }
    }

}
