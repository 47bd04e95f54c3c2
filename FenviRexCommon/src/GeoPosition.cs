/*
 * Represents a point as latitude and longitude in degrees plus an integer altitude. The Latitude
 * and Longitude setters clamp to ±90 and ±180, and the first two constructors assign through them,
 * while the GeoLocation-copy constructor writes the fields directly. Degree, minute and second
 * parts are derived on demand from the stored decimal degrees and feed ToString. Distance, bearing
 * and midpoint calculations divide by RADIAN_DEGREE to get radians and use DEGREE_MILES to turn
 * degrees into miles.
 */
using System;
using System.Text;

namespace FenviRex {
    /// <summary>
    /// Abstraction for latitude/longitude object.
    /// </summary>
    public class GeoPosition : GeoLocation {
        public static readonly double DEGREE_MILES = 69.16;
        public static readonly double RADIAN_DEGREE = 57.29578;
        private double lat, lng;

        public GeoPosition(double lat, double lng) {
            Latitude = lat;
            Longitude = lng;
        }

        public GeoPosition(double lat, double lng, int alt)
            : this(lat, lng) {
            Altitude = alt;
        }

        public GeoPosition(GeoLocation loc) {
            lat = loc.Latitude;
            lng = loc.Longitude;
            Altitude = loc.Altitude;
        }

        public double LatitudeDegrees {
            get {
                // Truncates toward zero so the sign stays with the degrees, e.g. -45.51 gives -45
                // rather than -46.
                return lat < 0.0 ? Math.Ceiling(lat) : Math.Floor(lat);
            }
        }

        public short LatitudeMinutes {
            get {
                double dAbsVal = Math.Abs(lat);

                // Minutes come from the fractional part of the absolute value, so they are never
                // negative; 45.5125 gives 0.5125 * 60 = 30.75, returned as 30.
                return (short)Math.Floor((dAbsVal - Math.Floor(dAbsVal)) * 60);
            }
        }

        /// <summary>
        /// Latitude seconds - rounds down.
        /// </summary>
        public short LatitudeSeconds {
            get {
                double dAbsVal = Math.Abs(lat),
                       dSecondPart = (dAbsVal - Math.Floor(dAbsVal)) * 60;

                // Continuing 45.5125, the fractional minute 0.75 * 60 gives about 45 seconds,
                // truncated by the cast.
                return (short)(((dSecondPart) - Math.Floor(dSecondPart)) * 60);
            }
        }

        public double LongitudeDegrees {
            get {
                return lng < 0.0 ? Math.Ceiling(lng) : Math.Floor(lng);
            }
        }

        public short LongitudeMinutes {
            get {
                double dAbsVal = Math.Abs(lng);

                return (short)Math.Floor((dAbsVal - Math.Floor(dAbsVal)) * 60);
            }
        }

        /// <summary>
        /// Longitude seconds rounded down.
        /// </summary>
        public short LongitudeSeconds {
            get {
                double dAbsVal = Math.Abs(lng),
                       dSecondPart = (dAbsVal - Math.Floor(dAbsVal)) * 60;

                return (short)(((dSecondPart) - Math.Floor(dSecondPart)) * 60);
            }
        }

        public double Latitude {
            get { return lat; }

            set { lat = Math.Max(-90, Math.Min(90, value)); }
        }

        public double Longitude {
            get { return lng; }

            set { lng = Math.Max(-180, Math.Min(180, value)); }
        }

        public int Altitude { get; set; }

        public ushort DistanceTo(GeoLocation l2) {
            if (l2 == null) {
                return 0;
            }

            // Spherical law of cosines: the central angle is acos(sin φ1 sin φ2 + cos φ1 cos φ2
            // cos Δλ); a null target yields 0.
            double val1 = lat / RADIAN_DEGREE, val2 = l2.Latitude / RADIAN_DEGREE;
            double val3 = Math.Abs(lng - l2.Longitude) / RADIAN_DEGREE;
            double val4 = Math.Sin(val1) * Math.Sin(val2);
            double val5 = Math.Cos(val1) * Math.Cos(val2) * Math.Cos(val3);

            // The angle in radians goes back to degrees, is scaled by 69.16 miles per degree,
            // rounded and cast to ushort.
            return (ushort)Math.Abs(Math.Round(Math.Acos(val4 + val5) * RADIAN_DEGREE * DEGREE_MILES));
        }

        public GeoPosition BearingPoint(ushort heading, double distance) {
            // Flat approximation: distance becomes degrees, heading 0 moves north and 90 east, and
            // the longitude shift is not scaled by latitude; the constructor clamps the result and
            // sets altitude 0.
            var degreeDistance = distance / DEGREE_MILES;
            var headingRadian = heading / RADIAN_DEGREE;
            var dLat = degreeDistance * Math.Cos(headingRadian);
            var dLon = degreeDistance * Math.Sin(headingRadian);
            return new GeoPosition(lat + dLat, lng + dLon, 0);
        }

        /// <summary>
        /// Great-circle midpoint; adding 3π, taking modulo 2π and subtracting π folds the longitude
        /// into the range -π to π.
        /// </summary>
        public GeoLocation MidPoint(GeoLocation l2) {
            double lat1 = lat / RADIAN_DEGREE,
                   lat2 = l2.Latitude / RADIAN_DEGREE,
                   lon1 = lng / RADIAN_DEGREE,
                   d_lon = (l2.Longitude / RADIAN_DEGREE) - lon1;

            double Bx = Math.Cos(lat2) * Math.Cos(d_lon),
                   By = Math.Cos(lat2) * Math.Sin(d_lon),
                   lat_m = Math.Atan2(Math.Sin(lat1) + Math.Sin(lat2), Math.Sqrt((Math.Cos(lat1) + Bx) * (Math.Cos(lat1) + Bx) + By * By)),
                   lon_m = (lon1 + Math.Atan2(By, Math.Cos(lat1) + Bx) + 3 * Math.PI) % (2 * Math.PI) - Math.PI;

            return new GeoPosition(lat_m * RADIAN_DEGREE, lon_m * RADIAN_DEGREE, 0);
        }

        public override int GetHashCode() {
            // Combines both coordinates into one double, so distinct positions can share a hash.
            return (lat * 1000 + lng).GetHashCode();
        }

        public override string ToString() {
            // Degrees are printed as absolute values, with the sign carried by the N/S and E/W
            // letters.
            StringBuilder sb = new StringBuilder(((short)Math.Abs(LatitudeDegrees)).ToString());
            sb.Append("° ");
            sb.Append(LatitudeMinutes.ToString());
            sb.Append("' ");
            sb.Append(LatitudeSeconds.ToString());
            sb.Append("\" ");
            sb.Append(lat < 0.0 ? 'S' : 'N');
            sb.Append(' ');
            sb.Append(((short)Math.Abs(LongitudeDegrees)).ToString());
            sb.Append("° ");
            sb.Append(LongitudeMinutes.ToString());
            sb.Append("' ");
            sb.Append(LongitudeSeconds.ToString());
            sb.Append("\" ");
            sb.Append(lng < 0.0 ? 'W' : 'E');

            return sb.ToString();
        }
    }
}
