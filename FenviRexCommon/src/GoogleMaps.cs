using System;
using System.Globalization;

namespace FenviRex
{
  /// <summary>
  /// Google Maps providers.
  /// </summary>
  public static class GoogleMaps
  {
    // used to format the value so it can be properly rendered in JS
    internal static readonly NumberFormatInfo NF = new NumberFormatInfo { NumberDecimalSeparator = "." };

    // the instances
    private static readonly GoogleMapsProvider V3 = new GoogleMapsV3();

    /// <summary>
    /// Gets a Google Maps version provider wrapper.
    /// </summary>
    /// <param name="version">the maps version, currently only supports 3</param>
    /// <returns>the API provider</returns>
    /// <exception cref="NotSupportedException">if the version given is not supported</exception>
    public static GoogleMapsProvider Get( ushort version )
    {
      // Only version 3 is served. GoogleMapsV2 is never returned here.
      if ( version == 3 ) return V3;
      throw new NotSupportedException( "Google Maps V" + version + " not supported" );
    }
  }

  /// <summary>
  /// Google Maps V2.x.
  /// </summary>
  public class GoogleMapsV2 : GoogleMapsProvider
  {
    /// <summary>
    /// The internal constructor keeps instance creation inside this assembly.
    /// </summary>
    internal GoogleMapsV2() { }
    /// <summary>the major version</summary>
    public int Version { get { return 2; } }

    /// <summary>
    /// Creates a Google Maps V2 marker.
    /// </summary>
    /// <param name="entry">the entry</param>
    /// <param name="infoBox">the HTML for the infobox, when the marker is clicked</param>
    /// <param name="map">the name of the map variable</param>
    /// <returns>the JS for marker creation</returns>
    public string marker( MapEntry entry, string infoBox, string map = null )
    {
      // Icon entries are drawn from palette and icon codes; all other entries use a color.
      bool icon = entry is IconMapEntry;
      var line = new System.Text.StringBuilder( icon ? "googleIconMarker(" : "googleMarker(" );

      // add the rest of the arguments
      if ( icon )
      {
        var ime = entry as IconMapEntry;
        line.Append( ime.PaletteCode ).Append( ',' ).Append( ime.IconCode );
      }
      else
      {
        // document.imgPath is emitted as a JS expression, not as a quoted string.
        line.Append( "document.imgPath,'" ).Append( entry.Color ).Append( "'" );
      }
      line.Append( ',' ).Append( createLatLng( entry ) );
      // The value sits inside a single-quoted JS literal, so single quotes are escaped and nothing
      // else is. A null infoBox is written as the quoted text 'null'.
      line.Append( ",'" ).Append( infoBox == null ? "null" : infoBox.Replace( "'", @"\'" ) ).Append( "')" );

      return line.ToString();
    }

    /// <summary>
    /// Creates as marker variable, and adds it to the map.
    /// </summary>
    /// <param name="varName">the variable to generate, that will point to the
    /// marker object</param>
    /// <param name="mapName">the name of the map variable</param>
    /// <param name="entry">the marker position, color or icon to use, etc.</param>
    /// <returns>the JS code to create and attach the marker to the map</returns>
    public string addMarker( string varName, string mapName, MapEntry entry )
    {
      var line = new System.Text.StringBuilder( "var " ).Append( varName ).Append( '=' );
      // V2 builds the marker first and then attaches it with addOverlay as a separate statement.
      line.Append( marker( entry, entry.InfoBox ) ).Append( ';' );

      // add to the map
      line.Append( mapName ).Append ( ".addOverlay(" ).Append( varName ).Append( ");" );
      return line.ToString();
    }

    /// <summary>
    /// Creates JS for an external marker, aka an NDB or VOR in the area.
    /// </summary>
    /// <param name="varName">the variable name for the marker; may be null</param>
    /// <param name="nd">the navigation aid; cannot be null</param>
    /// <returns>the JS code</returns>
    public string addExternalMarker( string varName, NavigationAid nd )
    {
      var line = new System.Text.StringBuilder();

      // format: var myVarName = externalIconMarker(palette,icon,center,entity)
      if ( !String.IsNullOrEmpty(varName) ) line.Append( "var " ).Append( varName ).Append( " = " );
      line.Append( "externalIconMarker(" ).Append( nd.PaletteCode ).Append( ',' ).Append( nd.IconCode );
      line.Append( ',' ).Append( createLatLng(nd) );
      line.Append( ",'" ).Append( nd.UniqueID ).Append( "')" );
      if ( String.IsNullOrEmpty(varName) ) line.Append( ')' );

      return line.ToString();
    }

    /// <summary>
    /// Creates a LatLng.
    /// </summary>
    /// <param name="loc">the position</param>
    /// <returns>the LatLng</returns>
    public string createLatLng( GeoLocation loc )
    {
      var line = new System.Text.StringBuilder( "new GLatLng(" );
      // NF forces a '.' decimal separator whatever the current culture is, because JS number
      // literals need it.
      line.Append( loc.Latitude.ToString( GoogleMaps.NF ) ).Append( ',' );
      line.Append( loc.Longitude.ToString( GoogleMaps.NF ) ).Append( ')' );
      return line.ToString();
    }

    /// <summary>
    /// Creates a JS polyline that will draw between two points. This is
    /// intended to create flight paths for the flight between the departure
    /// and arrival airports.
    /// </summary>
    /// <param name="var">the variable name of the polyline; this can be null if all one needs
    /// to do is draw the line once</param>
    /// <param name="arrayName">the name of the array containing GLatLngs</param>
    /// <param name="color">the color to draw as, e.g., #336699</param>
    /// <param name="width">the width of the line in pixels, value should be >= 0, e.g., 2 (two)</param>
    /// <param name="tx">the transparency of the line in ratio, e.g., 0.5 (50%)</param>
    /// <param name="isGeodesic">whether the line will follow a geodesic path or not</param>
    /// <returns>JS for line creation</returns>
    public string createLine( string var, string arrayName, string color, double width, double tx, bool isGeodesic )
    {
      var line = new System.Text.StringBuilder();

      // format: var myLine = new GPolyline(myArray,'#760000',5,0.5);
      if ( !String.IsNullOrEmpty(var) ) line.Append( "var " ).Append(var).Append('=');
      line.Append("new GPolyline(").Append(arrayName).Append(",'").Append(color).Append("',");
      // "#0.00" follows the current culture, so a comma separator is swapped for '.'. For example,
      // 2 becomes 2.00 and 0.5 becomes 0.50.
      line.Append(width.ToString("#0.00").Replace(',','.')).Append(',');
      line.Append(tx.ToString("0.00").Replace(',','.'));
      // The geodesic option is passed as an options object after the opacity argument.
      if ( isGeodesic ) line.Append(",{geodesic:true}");
      line.Append(')');

      return line.ToString();
    }

    /// <summary>
    /// Creates the JS for centering in on a specific point, and setting a
    /// zoom level.
    /// </summary>
    /// <param name="map">the name of the map</param>
    /// <param name="loc">the location to center in</param>
    /// <param name="zoomLevel">the new zoom level; if zero, the current will be used</param>
    /// <returns>JS for centering and zooming to a specific location</returns>
    public string zoomTo( string map, GeoLocation loc, ushort zoomLevel )
    {
      var line = new System.Text.StringBuilder( map ).Append ( ".setCenter(" );
      line.Append( createLatLng( loc ) ).Append( ',' );
      // A zoom of 0 emits map.getZoom(), which keeps whatever zoom the page already has.
      if ( zoomLevel == 0 )
      {
        line.Append( map ).Append( ".getZoom()" );
      }
      else
      {
        line.Append( zoomLevel );
      }
      line.Append( ')' );
      return line.ToString();
    }
  }

  /// <summary>
  /// Google Maps V3.x.
  /// </summary>
  /// <remarks>
  /// See http://code.google.com/apis/maps/documentation/javascript/reference.html
  /// </remarks>
  public class GoogleMapsV3 : GoogleMapsProvider
  {
    internal GoogleMapsV3() { }
    /// <summary>the major version</summary>
    public int Version { get { return 3; } }

    /// <summary>
    /// Creates a Google Maps V3 marker.
    /// </summary>
    /// <param name="entry">the entry</param>
    /// <param name="infoBox">the HTML for the infobox, when the marker is clicked</param>
    /// <param name="map">the name of the map variable</param>
    /// <returns>the JS for marker creation</returns>
    public string marker( MapEntry entry, string infoBox, string map = null )
    {
      bool icon = entry is IconMapEntry;
      // The marker takes an options object first and the LatLng second.
      var line = new System.Text.StringBuilder( icon ? "golgotha.maps.IconMarker({" : "golgotha.maps.Marker({" );

      // add the rest of the arguments
      if ( icon )
      {
        var ime = entry as IconMapEntry;
        line.Append( "pal:" ).Append( ime.PaletteCode ).Append( ",icon:" ).Append( ime.IconCode );
      }
      else
      {
        line.Append( "color:'" ).Append( entry.Color ).Append( "'" );
      }
      // A null or empty infoBox leaves out the info option entirely. Otherwise single quotes are
      // escaped for the single-quoted literal.
      if ( !String.IsNullOrEmpty(infoBox) ) line.Append( ",info:'" ).Append ( infoBox.Replace( "'", @"\'" ) ).Append ('\'');
      // When a map name is given, the marker attaches itself to that map, so no separate add step
      // is needed.
      if ( !String.IsNullOrEmpty ( map ) ) line.Append ( ",map:" ).Append ( map );
      line.Append( "}," ).Append( createLatLng( entry ) );
      line.Append( ')' );

      return line.ToString();
    }

    /// <summary>
    /// Creates as marker variable, and adds it to the map.
    /// </summary>
    /// <param name="varName">the variable to generate, that will point to the
    /// marker object; can be null if assignment isn't needed</param>
    /// <param name="mapName">the name of the map variable</param>
    /// <param name="entry">the marker position and color to use</param>
    /// <returns>the JS code to create and attach the marker to the map</returns>
    public string addMarker( string varName, string mapName, MapEntry entry )
    {
      var line = new System.Text.StringBuilder();

      if ( !String.IsNullOrEmpty(varName) )
      {
        // A name containing '.' is treated as a property assignment, so no var is declared.
        if ( varName.IndexOf('.') == -1 ) line.Append( "var " );
        line.Append( varName ).Append( " = " );
      }

      // add to the map
      line.Append( marker( entry, entry.InfoBox, mapName ) );
      line.Append( ';' );

      return line.ToString();
    }

    /// <summary>
    /// Creates JS for an external marker, aka an NDB or VOR in the area.
    /// </summary>
    /// <param name="varName">the variable name for the marker; may be null</param>
    /// <param name="nd">the navigation aid; cannot be null</param>
    /// <returns>the JS code</returns>
    public string addExternalMarker( string varName, NavigationAid nd )
    {
      var line = new System.Text.StringBuilder();

      // format: var myVarName = externalIconMarker(palette,icon,center,entity)
      if ( !String.IsNullOrEmpty(varName) )
      {
        if ( varName.IndexOf('.') == -1 ) line.Append( "var " );
        line.Append( varName ).Append( " = " );
      }
      line.Append( "golgotha.local.externalIconMarker(" );
      line.Append( "{pal:" ).Append( nd.PaletteCode ).Append( ",icon:" ).Append( nd.IconCode ).Append( "}," );
      line.Append( createLatLng(nd) );
      line.Append( ",'" ).Append( nd.UniqueID ).Append( "')" );

      return line.ToString();
    }

    /// <summary>
    /// Creates a LatLng.
    /// </summary>
    /// <param name="loc">the position</param>
    /// <returns>the LatLng</returns>
    public string createLatLng( GeoLocation loc )
    {
      // The LatLng is emitted as a {lat,lng} object literal rather than a constructor call. It
      // uses the same NF formatting as V2.
      var line = new System.Text.StringBuilder( "{lat:" );
      line.Append( loc.Latitude.ToString( GoogleMaps.NF ) ).Append( ",lng:" );
      line.Append( loc.Longitude.ToString( GoogleMaps.NF ) ).Append( '}' );
      return line.ToString();
    }

    /// <summary>
    /// Creates a JS polyline that will draw between two points. This is
    /// intended to create flight paths for the flight between the departure
    /// and arrival airports.
    /// </summary>
    /// <param name="var">the variable name of the polyline; this can be null if all one needs
    /// to do is draw the line once</param>
    /// <param name="arrayName">the name of the array containing LatLngs</param>
    /// <param name="color">the color to draw as, e.g., #336699</param>
    /// <param name="width">the width of the line in pixels, value should be >= 0, e.g., 2 (two)</param>
    /// <param name="tx">the transparency of the line in ratio, e.g., 0.5 (50%)</param>
    /// <param name="isGeodesic">whether the line will follow a geodesic path or not</param>
    /// <returns>JS for line creation</returns>
    public string createLine( string var, string arrayName, string color, double width, double tx, bool isGeodesic )
    {
      var line = new System.Text.StringBuilder();

      // format: var gLine = new google.maps.Polyline({path:myArray,strokeColor:'#760000',strokeWeight:5,strokeOpacity:0.5}
      if ( !String.IsNullOrEmpty(var) )
      {
        // As in addMarker, a dotted name becomes a property assignment without var.
        if ( var.IndexOf('.') == -1 ) line.Append( "var " );
        line.Append( var ).Append('=');
      }
      line.Append( "new google.maps.Polyline({path:" ).Append( arrayName );
      line.Append( ",strokeColor:'" ).Append( color ).Append( "',strokeWeight:" );
      // Culture commas are swapped for '.', as in V2; for example, a width of 5 becomes 5.00.
      line.Append( width.ToString("#0.00").Replace(',','.') ).Append( ",strokeOpacity:" );
      line.Append( tx.ToString("0.00").Replace(',','.') );
      line.Append( ",zIndex:golgotha.maps.z.POLYLINE" );
      if ( isGeodesic ) line.Append( ",geodesic:true" );
      line.Append( "})" );

      return line.ToString();
    }

    /// <summary>
    /// Creates the JS for centering in on a specific point, and setting a
    /// zoom level.
    /// </summary>
    /// <param name="map">the name of the map</param>
    /// <param name="loc">the location to center in</param>
    /// <param name="zoomLevel">the new zoom level; if zero, the current will be used</param>
    /// <returns>JS for centering and zooming to a specific location</returns>
    public string zoomTo( string map, GeoLocation loc, ushort zoomLevel )
    {
      var line = new System.Text.StringBuilder( map ).Append ( ".setCenter(" );
      line.Append( createLatLng( loc ) ).Append( ',' );
      // A zoom of 0 reuses the map's current zoom.
      if ( zoomLevel == 0 )
      {
        line.Append( map ).Append( ".getZoom()" );
      }
      else
      {
        line.Append( zoomLevel );
      }
      line.Append( ')' );
      return line.ToString();
    }
  }
}
