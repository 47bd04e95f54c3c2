/*
 * Keeps only the airports that pass every set limit: distance from a position, paved runways, and
 * a longest runway within a length range.
 */
using System.Collections.Generic;

namespace FenviRex {
  public class AirportFilter {
    public AirportFilter(GeoLocation loc, int distance, int minRwy, int maxRwy, bool onlyPaved) {
      _position = loc;
      _distance = distance;
      _minRwy = minRwy;
      _maxRwy = maxRwy;
      _onlyPaved = onlyPaved;
    }

    /// <summary>
    /// Checks run in order and the first failure skips the airport. A null position or zero
    /// distance turns the distance limit off, and a zero maximum turns the upper length limit off.
    /// The minimum is applied every time, so a minimum of 0 admits any length that is not negative.
    /// </summary>
    public List<Airport> Filter(IEnumerable<Airport> src) {
      var res = new List<Airport>();
      foreach (Airport a in src) {
        if (_position != null && _distance > 0 && _position.DistanceTo(a) > _distance)
          continue;

        if (_onlyPaved && !a.HasPavedRunways)
          continue;

        if (_maxRwy > 0 && a.MaximumRunwayLength > _maxRwy)
          continue;

        if (a.MaximumRunwayLength < _minRwy)
          continue;

        res.Add(a);
      }
      return res;
    }

    private readonly GeoLocation _position;
    private readonly int _distance;
    private readonly int _minRwy;
    private readonly int _maxRwy;
    private readonly bool _onlyPaved;
  }
}
