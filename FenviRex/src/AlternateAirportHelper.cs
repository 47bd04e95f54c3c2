/*
 * Ranks alternate airports around a destination. Calculate filters the configured airports with
 * the runway settings from config and sorts them by distance from the destination. It then scores
 * each candidate that is in range and has enough runway, and stores the ranking in _lastResults.
 * The ranking is best first because of a reversed comparer, and a repeat call for a point within
 * 10 of the last Position reuses the cached ranking.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenviRex
{
    public class AlternateAirportHelper
    {
        private readonly System.Collections.Generic.List<Airport> _airports;
        /// <summary>
        /// Candidates must have a maximum runway at least this long; the surplus feeds the runway
        /// score.
        /// </summary>
        private readonly ushort _minRunway = 5500;
        private readonly int _maxDistance = 250;
        /// <summary>
        /// ReverseComparer orders the highest Score first. Two candidates with equal aggregate and
        /// equal distance compare equal, so the later one overwrites the earlier.
        /// </summary>
        private readonly System.Collections.Generic.IDictionary<Score, Airport> _lastResults = new System.Collections.Generic.SortedDictionary<Score, Airport>(new ReverseComparer<Score>());
        private static readonly int MIN_DEST_DISTANCE = 55;

        public AlternateAirportHelper()
        {
            _airports = Main.config.Airports;
        } 

        public GeoLocation Position { get; private set; }
        public Airport ClosestAirport { get; private set; }
      
        /// <summary>
        /// Copies the first max items in enumeration order, or the whole collection when it is
        /// shorter.
        /// </summary>
        private static System.Collections.Generic.IList<T> Trim<T>(System.Collections.Generic.ICollection<T> lst, int max) {
            if (lst.Count < max)
                return new System.Collections.Generic.List<T>(lst);
            var enumerator = lst.GetEnumerator();
            System.Collections.Generic.IList<T> results = new System.Collections.Generic.List<T>();
            for (int i = 0; enumerator.MoveNext() && i < max; i++)
                results.Add(enumerator.Current);
            return results;
        }

        /// <summary>
        /// Returns a copy, so callers cannot change the cached ranking.
        /// </summary>
        public System.Collections.Generic.IDictionary<Score, Airport> Scores { get { return new System.Collections.Generic.SortedDictionary<Score, Airport>(_lastResults, new ReverseComparer<Score>()); } }

        public System.Collections.Generic.IList<Airport> Calculate(GeoLocation dst, int max = int.MaxValue)
        {
            // A null destination returns every configured airport, neither filtered nor ranked.
            if (dst == null)
                return new System.Collections.Generic.List<Airport>(_airports);

            int dstD = dst.DistanceTo(Position);
            // The cached ranking is reused when the new destination lies within 10 of the previous
            // Position; only max is applied again.
            if (Position != null && dstD < 10)
                return Trim(_lastResults.Values, max);
            
            AirportFilter flt = new AirportFilter(null, 0 , Main.config.AirportMinRunwayFilter, Main.config.AirportMaxRunwayFilter, Main.config.AirportOnlyPavedRunways);
            var all = flt.Filter(_airports);

            // start with the closest to destination
            Position = dst;
            // Sorting nearest first is what makes the early break below valid.
            all.Sort(new GeoComparer(dst)); 
            ClosestAirport = all.Count > 0 ? all[0] : null;

            System.Collections.Generic.IDictionary<Score, Airport> results = new System.Collections.Generic.SortedDictionary<Score, Airport>();
            string dstICAO = dst is Airport ? (dst as Airport).ICAO : null;
            foreach (Airport a in all)
            {
                int distance = a.DistanceTo(dst);
                int rwy = a.MaximumRunwayLength - _minRunway;
                // Stops once beyond _maxDistance, but only after at least 3 results exist, so
                // sparse areas keep searching farther out.
                if (distance > _maxDistance && results.Count > 2)
                    break;
                if (rwy < 0)// not enough runway
                    continue;
                if (a.ICAO == dstICAO)
                    continue;

                // Airports closer than MIN_DEST_DISTANCE to a destination airport are pushed back.
                // For example, 20 becomes 20 + (55 - 20) * 4 = 160.
                if (!string.IsNullOrEmpty(dstICAO) && distance < MIN_DEST_DISTANCE)
                    distance += (Math.Abs(distance - MIN_DEST_DISTANCE) * 4);
 
                // Distance is floored at 10 before scoring.
                Score s = new Score(5, rwy , Math.Max(10, distance), _maxDistance);
                results[s] = a;
            }
            // The cache is replaced only after the full scan has finished.
            _lastResults.Clear();
            foreach (var kv in results)
                _lastResults.Add(kv);
            return Trim(_lastResults.Values, max);
        }

        
    }
}
