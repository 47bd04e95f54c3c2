using System;
using System.Collections.Generic;

namespace FenviRex
{
  /// <summary>
  /// Various geometry utilities to calculate distances and radials
  /// between lat/lng coordinates.
  /// </summary>
  /// <remarks>
  /// Latitude is the angle between the equatorial plane and a perpendicular
  /// to the spheroid at that point. Parallels of latitude are circles around
  /// the globe parallel to the equator. Longitude is the angle in the
  /// equatorial plane between a fixed point (the prime meridian) and another
  /// meridian of longitude. Meridians of longitude are the Earth's north-south
  /// great circles (semi-major arcs of Earth).
  /// </remarks>
  public static class GeoUtils
  {
    /// <summary>
    /// Normalizes an angle in degrees, so it fits in the [0-360) range.
    /// </summary>
    /// <param name="degrees">the angle to normalize</param>
    /// <returns>the normalized angle</returns>
    public static double Normalize( double degrees )
    {
      // The step direction is chosen once from the sign, then 360 is added or subtracted until the
      // value is in range. For example, -30 becomes 330 and 725 becomes 5.
      int d = degrees < 0 ? 360 : -360;
      while ( degrees < 0 || degrees > 360 ) degrees += d;
      return degrees;
    }

    /// <summary>
    /// Computes the great circle distance between two points.
    /// </summary>
    /// <param name="start">the start position</param>
    /// <param name="end">the end position</param>
    /// <returns>the nautical miles distance between the two positions</returns>
    /// <seealso cref="DistanceFeet(GeoLocation,GeoLocation)"/>
    /// <seealso cref="GeoPosition.DistanceTo(GeoLocation)"/>
    public static ushort Distance( GeoLocation start, GeoLocation end )
    {
      return new GeoPosition(start).DistanceTo(end);
    }

    /// <summary>
    /// Computes the initial direction of a vector from the current position
    /// to the destination point along a great circle. This is the angle from
    /// North, not the deviation from a flight path.
    /// </summary>
    /// <param name="start">the start position</param>
    /// <param name="end">the destination</param>
    /// <returns>the compass angle</returns>
    /// <seealso cref="Delta(double,double)"/>
    public static double Course( GeoLocation start, GeoLocation end )
    {
      // A null endpoint yields 0, which is the same value as a due-north course.
      if ( start == null || end == null ) return 0;

      // Convert latitude/longitude to radians
      double s1 = start.Latitude / GeoPosition.RADIAN_DEGREE, e1 = end.Latitude / GeoPosition.RADIAN_DEGREE;
      // Dividing by RADIAN_DEGREE converts degrees to radians. In these names, 1 is the latitude
      // and 2 is the longitude of the start (s) or end (e).
      double s2 = start.Longitude / GeoPosition.RADIAN_DEGREE, e2 = end.Longitude / GeoPosition.RADIAN_DEGREE;

      // Comput Course
      double x = Math.Sin( e2 - s2 ) * Math.Cos(e1);
      // The initial bearing is atan2(sin Δlng · cos lat2, cos lat1 · sin lat2 − sin lat1 · cos
      // lat2 · cos Δlng).
      double y = Math.Cos(s1) * Math.Sin(e1) - Math.Sin(s1) * Math.Cos(e1) * Math.Cos(e2 - s2);

      // Atan2 returns a value in (-π, π], so the result can be negative until Normalize runs. For
      // example, due west gives -90, which becomes 270.
      return Normalize((Math.Atan2(x, y) % (2.0 * Math.PI)) * GeoPosition.RADIAN_DEGREE);
    }

    /// <summary>
    /// Computes the great circle distance in feet between two points.
    /// </summary>
    /// <param name="start">the start position</param>
    /// <param name="end">the end position</param>
    /// <returns>the number of feet between the two positions</returns>
    /// <seealso cref="Distance(GeoLocation,GeoLocation)"/>
    /// <seealso cref="GeoPosition.DistanceTo(GeoLocation)"/>
    public static uint DistanceFeet( GeoLocation start, GeoLocation end )
    {
      // A null endpoint yields 0 feet.
      if ( start == null || end == null ) return 0;

      // Convert latitude/longitude to radians
      double lat1 = start.Latitude / GeoPosition.RADIAN_DEGREE, lat2 = end.Latitude / GeoPosition.RADIAN_DEGREE;
      // Taking Abs of the longitude difference does not change the result, because the cosine
      // below is even.
      double dLon = Math.Abs(start.Longitude - end.Longitude) / GeoPosition.RADIAN_DEGREE;

      // Compute!
      double sint = Math.Sin(lat1) * Math.Sin(lat2);
      double cos = Math.Cos(lat1) * Math.Cos(lat2) * Math.Cos(dLon);
      // This uses the spherical law of cosines. Acos gives the central angle in radians, which
      // becomes degrees, then miles via DEGREE_MILES, then feet at 5280 per mile.
      return (uint) Math.Round( Math.Acos( sint + cos ) * GeoPosition.RADIAN_DEGREE * GeoPosition.DEGREE_MILES * 5280 );
    }

    /// <summary>
    /// Inserts the midpoint directly after start, then splits each half again until every segment
    /// is no longer than distance.
    /// </summary>
    private static void recurseMidPoint( GeoPosition start, GeoLocation end, IList<GeoLocation> results, ushort distance )
    {
      GeoPosition p2 = new GeoPosition( start.MidPoint(end) );
      results.Insert( results.IndexOf(start) + 1, p2 );

      // The left half is handled before the right half. The left half's inserts go between start
      // and p2, and the right half's go after p2, so the list stays in path order.
      if ( p2.DistanceTo(start) > distance ) recurseMidPoint( start, p2, results, distance );
      if ( p2.DistanceTo(end) > distance ) recurseMidPoint( p2, end, results, distance );
    }

    /// <summary>
    /// Computes the intermediate points between a start and the end coordinates
    /// along a great circle flight path.
    /// </summary>
    /// <param name="start">the starting coordinate</param>
    /// <param name="end">the destination</param>
    /// <param name="granularity">the number of nautical miles between each point
    /// computed between the start and end coordinates</param>
    /// <returns>the intermediate points along the great circle path</returns>
    public static IList<GeoLocation> GreatCircle( GeoLocation start, GeoLocation end, ushort granularity )
    {
      // The start is wrapped in a GeoPosition so that recurseMidPoint can find this same object
      // with IndexOf.
      GeoPosition p1 = new GeoPosition(start);
      IList<GeoLocation> results = new List<GeoLocation>();

      results.Add(p1);
      // Example: 100 nm with granularity 30 gives a midpoint at 50 nm, then midpoints at 25 and 75
      // nm, for four 25 nm segments.
      recurseMidPoint( p1, end, results, granularity );
      // The end is appended only after recursion, so every midpoint ends up in front of it.
      results.Add(end);

      return results;
    }

    /// <summary>
    /// Computes the latitude that crosses a given longitude, across between
    /// two points along a great circle flight path. This is useful to find
    /// the latitude where a flight path crosses a meridian.
    /// </summary>
    /// <param name="l1">the location of the first coordinate</param>
    /// <param name="l2">the location of the second coordinate</param>
    /// <param name="lng">the meridian longitude to find the crossing latitude of</param>
    /// <returns>the latitude, or <code>double.NaN</code> if the flight path
    /// does not cross over the meridian, or if the crossing is not clear</returns>
    /// <seealso cref="CrossesMeridian(GeoLocation,GeoLocation,double)"/>
    public static double MeridianLatitude( GeoLocation l1, GeoLocation l2, double lng )
    {
      // This does not check that the path actually spans lng; callers pair it with
      // CrossesMeridian.
      double l = lng / GeoPosition.RADIAN_DEGREE;

      // Convert latitude/longitude to radians
      double s1 = l1.Latitude / GeoPosition.RADIAN_DEGREE, e1 = l2.Latitude / GeoPosition.RADIAN_DEGREE;
      double s2 = l1.Longitude / GeoPosition.RADIAN_DEGREE, e2 = l2.Longitude / GeoPosition.RADIAN_DEGREE;

      // Compute crossing latitude
      double x = Math.Sin(s1) * Math.Cos(e1) * Math.Sin(l - e2) - Math.Sin(e1) * Math.Cos(s1) * Math.Sin(l - s2);
      double y = Math.Cos(s1) * Math.Cos(e1) * Math.Sin(s2 - e2);
      // Atan limits the result to (-90, 90). When both longitudes are equal, y is 0, and the
      // result is ±90, or NaN if x is also 0.
      return Math.Atan( x / y ) * GeoPosition.RADIAN_DEGREE;
    }

    /// <summary>
    /// Determines whether a flight path between two points along a great
    /// circle crosses the specified longitude (meridian).
    /// </summary>
    /// <param name="l1">the location of the first coordinate</param>
    /// <param name="l2">the location of the second coordinate</param>
    /// <param name="lng">the meridian longitude</param>
    /// <returns>true, if the flight path crosses between the two longitudes
    /// at the meridian; false otherwise (inconclusive)</returns>
    public static bool CrossesMeridian( GeoLocation l1, GeoLocation l2, double lng)
    {
      // Longitudes are mapped to [0, 360], so the comparisons below work across the antimeridian.
      double l = Normalize(lng), x1 = Normalize(l1.Longitude), x2 = Normalize(l2.Longitude);

      double d = Math.Abs(x1 - x2), d1 = Math.Min(d, 360 - d);
      d = Math.Abs(x1 - l); double d2 = Math.Abs(x2 - l);
      double d1l = Math.Min(d, 360 - d), d2l = Math.Min(d2, 360 - d2);
      // The meridian lies on the shorter arc only if its distances to the two ends add up to that
      // arc. Example: longitudes 350 and 10 with lng 0 give 10 + 10 <= 20, which is true. An
      // endpoint lying on the meridian counts as a crossing.
      return (d1l + d2l) <= d1;
    }

    /// <summary>
    /// Computes the delta between two angles, taking the shortest, absolute value
    /// between them.
    /// </summary>
    /// <param name="hdg1">an angle</param>
    /// <param name="hdg2">an angle</param>
    /// <returns>the absolute (in the 0 to 180 range) change between two angles</returns>
    public static double Delta(double hdg1, double hdg2)
    {
      // Get the delta between the two angles and normalize it...
      var delta = Math.Abs(GeoUtils.Normalize(hdg1) - GeoUtils.Normalize(hdg2));
      
      // If the angle is too large to turn either n clock or counter clock-wise,
      // take the other turn as the delta
      return (delta > 180) ? 360 - delta : delta;
    }
  }
}
