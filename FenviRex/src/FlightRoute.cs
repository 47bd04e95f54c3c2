namespace FenviRex
{
    using System.Collections.Generic;

    public class FlightRoute : RoutePair
    {
        /// <summary>
        /// Only AddWaypoint and ClearWaypoints change this list; Waypoints hands out copies, so
        /// editing the returned list does not change the route.
        /// </summary>
        readonly IList<NavigationAid> waypoints = new List<NavigationAid>();

        /// <summary>
        /// Gets or sets the unique flight identifier. This can also be the virtual airline flight ID.
        /// </summary>
        public uint ID { get; set; }

        /// <summary>
        /// The fleet equipment type.
        /// </summary>
        public Aircraft EquipmentType { get; set; }

        /// <summary>
        /// Gets or sets the call sign. This usually contains the flight number, such as 'UAL4678'.
        /// </summary>
        public string Callsign { get; set; }

        /// <summary>
        /// Gets or sets the transponder code.
        /// </summary>
        public uint TXCode { get; set; }

        public string CruiseAltitude { get; set; }

        /// <summary>
        /// The arrival airport.
        /// </summary>
        public Airport AirportA { get; set; }

        /// <summary>
        /// The departure airport.
        /// </summary>
        public Airport AirportD { get; set; }

        /// <summary>
        /// The alternate airport.
        /// </summary>
        public Airport AirportL { get; set; }


        /// <summary>
        /// Then en-route flight path.
        /// </summary>
        public string Route { get; set; }

        public string Remarks { get; set; }

        public void AddWaypoint(NavigationAid nd)
        {
            this.waypoints.Add(nd);
        }

        public void ClearWaypoints()
        {
            this.waypoints.Clear();
        }

        public List<NavigationAid> Waypoints
        {
            get
            {
                // A new copy is built on every call, so loops should read it once.
                return new List<NavigationAid>(this.waypoints);
            }
        }

        /// <summary>
        /// The route that waypoints spell, for plans that hold no route text: each fix but the
        /// airports, with the airway that leads to a fix (its Airway) named before the last fix
        /// reached on it.
        /// </summary>
        public string RouteFromWaypoints()
        {
            List<string> route = new List<string>();
            List<NavigationAid> wps = Waypoints;
            for (int i = 0; i < wps.Count; i++)
            {
                NavigationAid n = wps[i];
                string airway = (n.Airway == "DCT") ? string.Empty : (n.Airway ?? string.Empty);
                bool airport = n.Type == Navaid.Airport || (AirportD != null && n.Code == AirportD.ICAO) || (AirportA != null && n.Code == AirportA.ICAO);
                if (airport || (airway.Length > 0 && i + 1 < wps.Count && wps[i + 1].Airway == n.Airway))
                    continue;
                if (airway.Length > 0)
                    route.Add(airway);
                route.Add(n.Code);
            }

            return string.Join(" ", route);
        }

        public bool IsPopulated
        {
            get
            {
                return this.AirportD != null && this.AirportA != null;
            }
        }

        /// <summary>
        /// All waypoints of a flight, including Arrival and Departure Waypoints
        /// </summary>
        public ICollection<NavigationDatabaseEntry> AllWaypoints
        {
            get
            {
                // Insertion order is kept and duplicates are dropped, so a waypoint equal to an
                // airport appears only once, in its first position.
                var allList = new LinkedHashSet<NavigationDatabaseEntry>(); ;
                allList.Add(AirportD);

                foreach (var wayPoint in Waypoints)
                {
                    allList.Add(wayPoint);
                }

                allList.Add(AirportA);

                return allList;
            }
        }

        public ushort Distance
        {
            get
            {
                // Sums the legs departure, waypoints, arrival, then arrival to alternate; the
                // ushort total wraps past 65,535.
                ushort dist = 0;
                GeoLocation gp = AirportD;

                foreach (NavigationAid n in this.waypoints)
                {
                    dist += gp.DistanceTo(n);
                    gp = n;
                }

                dist += gp.DistanceTo(AirportA);
                // AirportA and AirportL must both be set, since the alternate leg is always added.
                dist += AirportA.DistanceTo(AirportL);

                return dist;
            }
        }
    }
}
