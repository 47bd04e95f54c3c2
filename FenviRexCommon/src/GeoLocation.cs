namespace FenviRex {
    /// <summary>
    /// A point on the earth's surface with an altitude.
    /// </summary>
    public interface GeoLocation {
        double Latitude { get; }
        double Longitude { get; }
        int Altitude { get; }
        ushort DistanceTo(GeoLocation l2);
    }

    /// <summary>
    /// An entry that can be drawn on a map.
    /// </summary>
    public interface MapEntry : GeoLocation {
        string Color { get; }
        string InfoBox { get; }
    }

    /// <summary>
    /// A map entry drawn from an icon palette.
    /// </summary>
    public interface IconMapEntry : MapEntry {
        int PaletteCode { get; }
        int IconCode { get; }
    }

    /// <summary>
    /// An entry of the navigation database.
    /// </summary>
    public interface NavigationDatabaseEntry : GeoLocation {
        string Code { get; }
        Navaid Type { get; }
        string UniqueID { get; }
    }

    /// <summary>
    /// Navigation aid types.
    /// </summary>
    public enum Navaid : ushort {
        None, VOR, NDB, Fix, Airport, RWY
    }

    /// <summary>
    /// A Google Maps API version.
    /// </summary>
    public interface GoogleMapsProvider {
        int Version { get; }
        string marker(MapEntry entry, string infoBox, string map = null);
        string addMarker(string varName, string mapName, MapEntry entry);
        string addExternalMarker(string varName, NavigationAid nd);
        string createLatLng(GeoLocation loc);
        string createLine(string var, string arrayName, string color, double width, double tx, bool isGeodesic);
        string zoomTo(string map, GeoLocation loc, ushort zoomLevel);
    }
}
