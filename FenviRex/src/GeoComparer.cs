using System.Collections.Generic;

namespace FenviRex
{
    /// <summary>
    /// Orders locations by their distance from a fixed point, nearest first.
    /// </summary>
    public class GeoComparer : IComparer<GeoLocation>
    {
        private readonly GeoLocation _loc;

        public GeoComparer(GeoLocation loc)
        {
            _loc = loc;
        }

        public int Compare(GeoLocation l1, GeoLocation l2)
        {
            if (ReferenceEquals(l1, l2))
                return 0;
            if (l1 == null)
                return 1;
            if (l2 == null)
                return -1;

            // Feet rather than miles, so nearby places still sort apart.
            return GeoUtils.DistanceFeet(_loc, l1).CompareTo(GeoUtils.DistanceFeet(_loc, l2));
        }
    }
}
