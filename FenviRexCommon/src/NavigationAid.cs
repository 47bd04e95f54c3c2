using System;

namespace FenviRex {
    /// <summary>
    /// A navigation aid, waypoint or runway.
    /// </summary>
    public class NavigationAid : IconMapEntry, NavigationDatabaseEntry {
        /// <summary>
        /// Type letters and names, indexed by the Navaid value.
        /// </summary>
        static readonly string[] TYPE_CODES = { "U", "V", "N", "I", "A", "R" };
        static readonly string[] TYPE_NAMES = { "User", "VOR", "NDB", "Intersection", "Airport", "Runway" };
        private readonly GeoPosition loc = new GeoPosition(0d, 0d);

        public string Code { get; set; }
        public string Name { get; set; }
        public Navaid Type { get; set; }
        public string Region { get; set; }
        public string Airway { get; set; }
        public string Frequency { get; set; }
        public ushort Heading { get; set; }

        public double Latitude {
            get { return loc.Latitude; }
            set { loc.Latitude = value; }
        }

        public double Longitude {
            get { return loc.Longitude; }
            set { loc.Longitude = value; }
        }

        public int Altitude {
            get { return loc.Altitude; }
            set { loc.Altitude = value; }
        }

        /// <summary>
        /// The type as a flight plan writes it; setting it accepts a letter or a name.
        /// </summary>
        public string TypeName {
            get { return TYPE_NAMES[(int)Type]; }
            set {
                Type = Navaid.None;
                for (int i = 0; i < TYPE_NAMES.Length; i++) {
                    if (TYPE_CODES[i].Equals(value, StringComparison.OrdinalIgnoreCase) || TYPE_NAMES[i].Equals(value, StringComparison.OrdinalIgnoreCase))
                        Type = (Navaid)i;
                }
            }
        }

        public string UniqueID {
            get { return string.Format("{0}-{1}", Code, Type); }
        }

        public string Color {
            get { return "white"; }
        }

        public int PaletteCode {
            get { return 3; }
        }

        public int IconCode {
            get { return 20 + (int)Type; }
        }

        public string InfoBox {
            get { return ToString(); }
        }

        public ushort DistanceTo(GeoLocation l2) {
            return loc.DistanceTo(l2);
        }

        /// <summary>
        /// SIDs and STARs are named with a trailing digit and an optional transition letter,
        /// such as CAMRN4 or GREKI5.KJFK.
        /// </summary>
        public static bool IsTerminalRoute(string name) {
            if (string.IsNullOrEmpty(name)) return false;
            string rt = name.Split('.')[0];
            return rt.Length > 3 && char.IsDigit(rt[rt.Length - 1]) && char.IsLetter(rt[0]);
        }

        public override string ToString() {
            return string.Format("{0} {1} {2} {3}", TypeName, Code, Frequency, loc).Trim();
        }
    }
}
