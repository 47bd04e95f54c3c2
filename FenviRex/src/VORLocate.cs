namespace FenviRex
{
    using System;

    /// <summary>
    /// Looks up navigation aids and runway ILS data on the fenviRex server, near a location.
    /// Both lookups call the server and block, so they run on a worker task.
    /// </summary>
    public class VORLocate
    {
        private readonly GeoLocation _loc;

        /// <summary>
        /// Creates a locator around a location; an Airport is used as such for runway lookups.
        /// </summary>
        /// <param name="loc">the reference location, or null</param>
        public VORLocate(GeoLocation loc)
        {
            _loc = loc;
        }

        /// <summary>
        /// Finds the navigation aid with this identifier closest to the location.
        /// </summary>
        /// <param name="ident">the VOR/NDB identifier</param>
        /// <returns>the navigation aid, or null if unknown</returns>
        public NavigationAid Locate(string ident)
        {
            if (string.IsNullOrEmpty(ident))
                return null;

            string code = ident.ToUpperInvariant();
            NavigationAid na = RequestSender.RequestNavaidInfo(code, _loc);
            if ((na != null) && string.IsNullOrEmpty(na.Code))
                na.Code = code;

            return na;
        }

        /// <summary>
        /// Finds the ILS of a runway at the airport of this locator, or at the airport closest to it.
        /// </summary>
        /// <param name="runway">the runway code, such as 22L</param>
        /// <returns>the runway with its ILS frequency and heading, or null if it has no ILS</returns>
        public NavigationAid FindILS(string runway)
        {
            Airport apt = (_loc as Airport) ?? ((_loc == null) ? null : Main.config.GetClosestAiport(_loc));
            if ((apt == null) || string.IsNullOrEmpty(runway))
                return null;

            NavigationAid rwy = RequestSender.RequestRunwayInfo(apt, runway.ToUpperInvariant());
            if ((rwy == null) || string.IsNullOrEmpty(rwy.Frequency))
                return null;

            if (string.IsNullOrEmpty(rwy.Code))
                rwy.Code = string.Format("{0}/{1}", apt.ICAO, rwy.Name);

            return rwy;
        }
    }
}
