using System;
using System.Collections.Generic;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Picks the value of a list that lies closest to a given one (the first of two equally close).
    /// </summary>
    public static class ClosestElementFinder
    {
        public static int GetClosesetValue(int value, IList<int> candidates)
        {
            if (candidates == null || candidates.Count == 0)
            {
                return value;
            }

            int closest = candidates[0];
            foreach (int candidate in candidates)
            {
                if (Math.Abs((long)candidate - value) < Math.Abs((long)closest - value))
                {
                    closest = candidate;
                }
            }
            return closest;
        }
    }
}
