/*
 * Wraps each server web service in one static call. Every method builds a URLBuilder against
 * Main.config.HTTPServer, adds its parameters and calls Execute. It then turns the XML body, plain
 * body or response headers into client objects. XML is loaded with XmlResolver set to null and
 * read through XMLTools helpers with string defaults, which are parsed afterward. Most failures
 * are reported rather than thrown: WebExceptions go to Forms.Main.ShowMessage and XML errors to
 * Main.LogError, and the method returns null, false or a possibly empty list. Several calls move
 * Main.config.NetworkValidated from Unknown to Validated, which changes how URLBuilder binds later
 * requests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Web;
using System.Xml;

namespace FenviRex {
  /** Sends XML-driven requests and parses the responses. */
  public static class RequestSender {
    #region Members
    /// <summary>
    /// SendPositionUpdate sets this after each response it receives: true when the status was not
    /// 200. While it is true, a WebException from a later position update is not shown to the user.
    /// The class is static, so every caller shares this flag.
    /// </summary>
    private static bool _suppressErrors;
    #endregion

    #region Methods
    /**
     * Requests weather data from the server and returns it in a collection.
     * 
     * <param name="codes">A list of ICAO weather station (or airport) codes.</param>
     * <returns>A collection containing the requested weather data.</returns>
     */
    public static ICollection<WeatherInfo> RequestWX(IEnumerable<String> codes) {
      URLBuilder req = new URLBuilder(String.Format("https://{0}/wx.ws", Main.config.HTTPServer));
      // The codes are joined into one comma-separated parameter. For example, KJFK and EGLL become
      // KJFK,EGLL, which AddParameter encodes as KJFK%2cEGLL.
      req.AddParameter("codes", String.Join(",", codes));
      ICollection<WeatherInfo> wx = new List<WeatherInfo>();
      try {
        XmlDocument doc = new XmlDocument { XmlResolver = null };
        doc.LoadXml(req.Execute().Body);
        XmlNodeList nodes = doc.DocumentElement.SelectNodes("wx");
        foreach (XmlNode node in nodes) {
          // A missing type attribute defaults to metar. Any value other than exactly metar is
          // treated as TAF.
          WeatherDataType type = XMLTools.GetAttr(node, "type", "metar") == "metar" ? WeatherDataType.METAR : WeatherDataType.TAF;
          Airport airport = Main.config.GetAirport(XMLTools.GetAttr(node, "icao", String.Empty));
          // Stations unknown to the local configuration are skipped, so the result can hold fewer
          // entries than codes requested.
          if (airport == null) continue;
          WeatherInfo weather = new WeatherInfo(airport, type) {
            Source = "fenviRex",
            Data = XMLTools.GetValue(node, String.Empty)
          };
          wx.Add(weather);
        }
      } catch (WebException ex) {
        // A network failure shows its transport status to the user, and malformed XML is logged.
        // In both cases the list is still returned, and it is empty when loading failed. Other
        // exception types are not caught here.
        Forms.Main.ShowMessage(String.Format("Error fetching weather data - {0}", ex.Status), MsgColors.ErrorColor, true);
      } catch (XmlException ex) {
        Main.LogError(new Error(ex), true);
      }
      return wx;
    }

    /**
     * Requests updates to aircraft and airport data.
     * 
     * <returns>A Tuple of Lists containing the updated data elements.</returns>
     */
    public static Tuple<ICollection<Aircraft>, ICollection<Airport>> RequestDataUpdate() {
      URLBuilder req = new URLBuilder(String.Format("https://{0}/dataupd.ws", Main.config.HTTPServer));
      try {
        // The collections are created inside the try, so a failure part way through discards
        // everything parsed and the method returns null.
        ICollection<Aircraft> equipment = new List<Aircraft>();
        ICollection<Airport> airports = new List<Airport>();
        XmlDocument doc = new XmlDocument { XmlResolver = null };
        doc.LoadXml(req.Execute().Body);
        // Only direct children named airport or eq are used, in any order. Any other element is
        // ignored.
        foreach (XmlNode node in doc.DocumentElement.ChildNodes) {
          if (node.Name == "airport") {
            Airport airport = new Airport {
              ICAO = XMLTools.GetAttr(node, "icao", ""),
              IATA = XMLTools.GetAttr(node, "iata")
            };
            airport.Latitude = Double.Parse(XMLTools.GetAttr(node, "lat", "0"), Parse.CI);
            airport.Longitude = Double.Parse(XMLTools.GetAttr(node, "lon", "0"), Parse.CI);
            airport.Name = XMLTools.GetValue(node, "name");
            // Missing runway lengths default to 5000. A length above 65535, such as 70000, makes
            // UInt16.Parse throw OverflowException, and the whole update then returns null.
            airport.MaximumRunwayLength = UInt16.Parse(XMLTools.GetAttr(node, "maxRunwayLength", "5000"));
            airport.MinimumRunwayLength = UInt16.Parse(XMLTools.GetAttr(node, "minRunwayLength", "5000"));
            // Boolean.Parse accepts only true or false, in any case. Any other text throws and
            // ends the update.
            airport.HasPavedRunways = Boolean.Parse(XMLTools.GetAttr(node, "pavedRunway", "false"));
            airport.UTCOffset = int.Parse(XMLTools.GetAttr(node, "utcOffset", "0"));
            airports.Add(airport);
          } else if (node.Name == "eq") {
            String code = XMLTools.GetAttr(node, "icao", String.Empty);
            Aircraft eq = new Aircraft { ICAO = code };
            // An aircraft with no name attribute takes its ICAO code as its name.
            eq.Name = XMLTools.GetAttr(node, "name", code);
            eq.Manufacturer = XMLTools.GetAttr(node, "maker", String.Empty);
            eq.HighPerformance = Boolean.Parse(XMLTools.GetAttr(node, "highPerformance", "false"));
            equipment.Add(eq);
          }
        }
        return new Tuple<ICollection<Aircraft>, ICollection<Airport>>(equipment, airports);
      } catch (Exception ex) {
        WebException wex = ex as WebException;
        if (wex != null)
          Forms.Main.ShowMessage(String.Format("Error fetching client data - {0}", wex.Status), MsgColors.ErrorColor, true);
        else
          Main.LogError(new Error(ex), true, true);
      }
      return null;
    }

    /**
     * Requests virtual airline list from the server.
     * 
     * <returns>A list containing the requested data.</returns>
     */
    public static ICollection<VirtualAirline> RequestVAs() {
      URLBuilder req = new URLBuilder(String.Format("https://{0}/vaList.ws", Main.config.HTTPServer));
      ICollection<VirtualAirline> vaList = new List<VirtualAirline>();
      try {
        XmlDocument doc = new XmlDocument { XmlResolver = null };
        doc.LoadXml(req.Execute().Body);
        foreach (XmlNode node in doc.DocumentElement.SelectNodes("va")) {
          // Each va element yields one VirtualAirline, named by the element's text value.
          VirtualAirline va = new VirtualAirline {
            Name = XMLTools.GetValue(node, String.Empty)
          };
          // A non-numeric id throws FormatException, which neither catch below handles, so it
          // leaves this method.
          va.ID = Int32.Parse(XMLTools.GetAttr(node, "id", "0"));
          va.UserID = XMLTools.GetAttr(node, "userID", String.Empty);
          // Equipment codes come from nested eq elements. Airports come from nested airport
          // elements and are resolved by ICAO code through the local configuration.
          foreach (XmlNode nn in node.SelectNodes("eq"))
            va.AddEquipmentCode(XMLTools.GetAttr(nn, "code", String.Empty));
          foreach (XmlNode an in node.SelectNodes("airport"))
            va.Add(Main.config.GetAirport(XMLTools.GetAttr(an, "icao")));
          vaList.Add(va);
        }
      } catch (WebException ex) {
        Forms.Main.ShowMessage(String.Format("Error fetching virtual airline data - {0}", ex.Status), MsgColors.ErrorColor, true);
      } catch (XmlException ex) {
        Main.LogError(new Error(ex), true);
      }
      // After a caught failure, the list holds whatever airlines were added before the exception.
      return vaList;
    }

    /// <summary>
    /// Looks up one navigation aid by code and returns it, or null after a caught failure.
    /// </summary>
    public static NavigationAid RequestNavaidInfo(String code, GeoLocation loc = null) {
      URLBuilder req = new URLBuilder(String.Format("https://{0}/navaid.ws", Main.config.HTTPServer));
      req.AddParameter("code", code);
      // When a location is given, its coordinates are sent as lat and lng, formatted with the same
      // Parse.CI provider that is used to read coordinates from replies.
      if (loc != null) {
        req.AddParameter("lat", loc.Latitude.ToString(Parse.CI));
        req.AddParameter("lng", loc.Longitude.ToString(Parse.CI));
      }
      try {
        XmlDocument doc = new XmlDocument { XmlResolver = null };
        doc.LoadXml(req.Execute().Body);
        XmlElement node = doc.DocumentElement;
        NavigationAid navaid = new NavigationAid {
          Name = XMLTools.GetValue(node, String.Empty)
        };
        // The type is parsed as a signed 16-bit number and reinterpreted as unsigned before the
        // enum cast, so -1 becomes 65535. A missing type defaults to 1.
        navaid.Type = (Navaid) (UInt16) Int16.Parse(XMLTools.GetAttr(node, "type", "1"));
        navaid.Latitude = Double.Parse(XMLTools.GetAttr(node, "lat", "0"), Parse.CI);
        navaid.Longitude = Double.Parse(XMLTools.GetAttr(node, "lng", "0"), Parse.CI);
        navaid.Frequency = XMLTools.GetAttr(node, "freq", String.Empty);
        return navaid;
      } catch (WebException ex) {
        // With no response, for example after a name-resolution failure, the status stays at its
        // default of 0 and the error branch runs. A 404 is instead reported as an unknown code,
        // with the warning colour.
        HttpStatusCode statusCode = (ex.Response != null) ? ((HttpWebResponse) ex.Response).StatusCode : default(HttpStatusCode);
        if (statusCode == HttpStatusCode.NotFound)
          Forms.Main.ShowMessage(String.Format("Unknown navigation aid - {0}", code), MsgColors.WarnColor, true);
        else
          Forms.Main.ShowMessage(String.Format("Error loading navaid data - {0}", ex.Status), MsgColors.ErrorColor, true);
      } catch (XmlException ex) {
        Main.LogError(new Error(ex), true);
      }
      return null;
    }

    /// <summary>
    /// Returns the configured airport whose code equals the plain-text response body, passed
    /// unchanged, or null after a network error.
    /// </summary>
    public static Airport RequestLastAirport() {
      URLBuilder req = new URLBuilder(String.Format("https://{0}/lastAirport.ws", Main.config.HTTPServer));
      try {
        return Main.config.GetAirport(req.Execute().Body);
      } catch (WebException ex) {
        // If a response is present, the server answered with an HTTP error, so its status code is
        // shown. Otherwise the transport status is shown.
        if (ex.Response != null) {
          HttpStatusCode statusCode = ((HttpWebResponse) ex.Response).StatusCode;
          Forms.Main.ShowMessage(String.Format("Error loading last Airport - {0}", statusCode), MsgColors.ErrorColor, true);
        } else
          Forms.Main.ShowMessage(String.Format("Error loading last Airport - {0}", ex.Status), MsgColors.ErrorColor, true);
      }
      return null;
    }

    /// <summary>
    /// Builds a runway entry from the server's data. airport is dereferenced before the try, so a
    /// null argument throws NullReferenceException to the caller.
    /// </summary>
    public static NavigationAid RequestRunwayInfo(Airport airport, String rwy) {
      URLBuilder req = new URLBuilder(String.Format("https://{0}/rwy.ws", Main.config.HTTPServer));
      req.AddParameter("airport", airport.ICAO);
      req.AddParameter("code", rwy);
      try {
        XmlDocument doc = new XmlDocument { XmlResolver = null };
        doc.LoadXml(req.Execute().Body);
        XmlElement node = doc.DocumentElement;
        // The runway reuses NavigationAid fields: Name holds the code attribute, Altitude the
        // length and Heading the hdg attribute. Airway holds the sfc attribute, which defaults to
        // Unknown.
        NavigationAid navRwy = new NavigationAid { Type = Navaid.RWY };
        navRwy.Name = XMLTools.GetAttr(node, "code", String.Empty);
        navRwy.Latitude = Double.Parse(XMLTools.GetAttr(node, "lat", "0"), Parse.CI);
        navRwy.Longitude = Double.Parse(XMLTools.GetAttr(node, "lng", "0"), Parse.CI);
        navRwy.Altitude = Int32.Parse(XMLTools.GetAttr(node, "length", "0"));
        navRwy.Frequency = XMLTools.GetAttr(node, "freq", String.Empty);
        // A negative or non-numeric heading throws a parse exception that the catches below do not
        // handle.
        navRwy.Heading = UInt16.Parse(XMLTools.GetAttr(node, "hdg", "0"));
        navRwy.Airway = XMLTools.GetAttr(node, "sfc", "Unknown");
        return navRwy;
      } catch (WebException ex) {
        Forms.Main.ShowMessage(String.Format("Error loading runway data - {0}", ex.Status), MsgColors.ErrorColor, true);
      } catch (XmlException ex) {
        Main.LogError(new Error(ex), true);
      }
      return null;
    }

    /**
     * Sends a position update (as XML) to the server.
     * 
     * <param name="xml">The XML data to send.</param>
     * <param name="flightID">The flight's ID.</param>
     * <returns>Whether or not the send was successful.</returns>
     */
    public static bool SendPositionUpdate(String xml, String flightID) {
      // The flight ID is placed directly in the URL. For a POST, Execute sends the added
      // parameters in the body and leaves this URL as written.
      URLBuilder req = new URLBuilder(String.Format("https://{0}/positionUpdate.ws?id={1}", Main.config.HTTPServer, flightID));
      req.Method = URLMethod.POST;
      // The XML is sent uncompressed as Base64 of its UTF-8 bytes. AddParameter then
      // percent-encodes the Base64 characters +, / and =.
      req.AddParameter("xml64", Convert.ToBase64String(Encoding.UTF8.GetBytes(xml)));
      req.AddParameter("compressed", "false");
      try {
        WebResult res = req.Execute();
        // A reply other than 200 returns false and silences error messages for later updates until
        // a 200 arrives.
        _suppressErrors = (res.StatusCode != 200);
        return (res.StatusCode == 200);
      } catch (WebException ex) {
        // The HTTP status is 0 when no response came back. The message is skipped while
        // _suppressErrors is still set from an earlier reply.
        HttpStatusCode statusCode = (ex.Response != null) ? ((HttpWebResponse) ex.Response).StatusCode : default(HttpStatusCode);
        if (!_suppressErrors)
          Forms.Main.ShowMessage(String.Format("Error sending position update - {0}/{1}", ex.Status, statusCode),
            MsgColors.ErrorColor, true);
      }
      return false;
    }

    /**
     * Sends final flight info (as XML) to the server.
     * 
     * <param name="xml">The XML data to send.</param>
     * <returns>The flight report, or null on failure.</returns>
     */
    public static FlightReport SendPIREP(String xml) {
      URLBuilder req = new URLBuilder(String.Format("https://{0}/flightSubmit.ws", Main.config.HTTPServer));
      req.Method = URLMethod.POST;
      // The XML is gzip-compressed before Base64 encoding. 32768 is only the initial capacity of
      // the buffer.
      using (MemoryStream msIn = new MemoryStream(32768)) {
        using (GZipStream gzIn = new GZipStream(msIn, CompressionMode.Compress)) {
          byte[] blob = Encoding.UTF8.GetBytes(xml);
          gzIn.Write(blob, 0, blob.Length);
        }
        // The GZipStream was disposed just above, which writes its final block and trailer.
        // Reading the buffer before that would give truncated gzip data.
        req.AddParameter("xml64", Convert.ToBase64String(msIn.ToArray()));
        req.AddParameter("compressed", "true");
      }

      try {
        XmlDocument doc = new XmlDocument { XmlResolver = null };
        doc.LoadXml(req.Execute().Body);
        XmlElement resNode = doc.DocumentElement;
        FlightReport report = new FlightReport {
          ID = XMLTools.GetAttr(resNode, "id", "0")
        };
        // The report link is built locally from the server host and the returned id, which is 0
        // when the id attribute is missing.
        report.URL = String.Format("https://{0}/flight.do?id={1}", Main.config.HTTPServer, report.ID);
        report.ExternalURL = XMLTools.GetChild(resNode, "vaURL");
        report.ExternalName = XMLTools.GetChild(resNode, "va");
        return report;
      } catch (WebException ex) {
        if(ex.Response != null) {
          HttpStatusCode statusCode = ((HttpWebResponse) ex.Response).StatusCode;
          Forms.Main.ShowMessage(String.Format("Error sending flight data - {0}", statusCode), MsgColors.ErrorColor, true);
        } else {
          Forms.Main.ShowMessage(String.Format("Error sending flight data - {0}", ex.Status), MsgColors.ErrorColor, true);
        }
      } catch (Exception ex) {
        // Any other exception, such as malformed XML in the reply, is logged and null is returned.
        Main.LogError(new Error(ex), true);
      }
      return null;
    }

    /** 
     * Requests a fenviRex key from the server.
     * 
     * <param name="localInfo">Local info encrypted with the server's public key.</param>
     * <returns>The encrypted key on success, or null on failure.</returns>
     */
    public static String RequestKey(String localInfo) {
      URLBuilder req = new URLBuilder(String.Format("https://{0}/keygen.ws", Main.config.HTTPServer));
      // This makes Execute authenticate with the stored user name and password instead of the key
      // token.
      req.UseCredentials = true;
      req.Method = URLMethod.POST;
      req.AddParameter("local", localInfo);
      try {
        WebResult res = req.Execute();
        // Only an Unknown status is promoted to Validated. Any other value already set is left
        // unchanged.
        if (Main.config.NetworkValidated == NetworkStatus.Unknown)
          Main.config.NetworkValidated = NetworkStatus.Validated;
        return res.Body;
      } catch (WebException ex) {
        if (ex.Response != null) {
          HttpStatusCode statusCode = ((HttpWebResponse) ex.Response).StatusCode;
          Forms.Main.ShowMessage(String.Format("Error loading fenviRex key - {0}", statusCode), MsgColors.ErrorColor, true);
        } else
          Forms.Main.ShowMessage(String.Format("Error loading fenviRex key - {0}", ex.Status), MsgColors.ErrorColor, true);
      }
      return null;
    }

    /**
      * Checks to see if the user has updates to their account and downloads data.
      * 
      * <returns>Whether or not there is new data to handle.</returns>
      */
    public static Boolean CheckAccount() {
      URLBuilder req = new URLBuilder(String.Format("https://{0}/acctcheck.ws", Main.config.HTTPServer));
      // The key's creation time is sent as ClientKey.ToEpoch divided by 1000. The key status is
      // sent as its numeric value.
      req.AddParameter("date", (ClientKey.ToEpoch(Main.config.Key.Created) / 1000).ToString());
      req.AddParameter("status", ((UInt16) Main.config.Key.Status).ToString());
      try {
        WebResult res = req.Execute();
        Boolean upd;
        // TryParse yields false or 0 when a header is missing or unreadable. So an absent
        // evalFlights header resets EvalFlights to 0, and an absent isUpdated header means no
        // update.
        Boolean.TryParse(res.GetHeader("X-fenviRex-isUpdated"), out upd);
        Boolean eval;
        Boolean.TryParse(res.GetHeader("X-fenviRex-evalComplete"), out eval);
        UInt32 pirCount;
        UInt32.TryParse(res.GetHeader("X-fenviRex-evalFlights"), out pirCount);
        Main.config.EvalFlights = pirCount;
        Main.config.EvalComplete = eval;
        if (Main.config.NetworkValidated == NetworkStatus.Unknown)
          Main.config.NetworkValidated = NetworkStatus.Validated;
        return upd;
      } catch (WebException wex) {
        // Without a response, the account is reported as unchanged. With one, any status below 500
        // except 304 counts as updated: 404 returns true, while 304 and 503 return false.
        if(wex.Response == null) return false;
        HttpStatusCode statusCode = ((HttpWebResponse) wex.Response).StatusCode;
        return ((int) statusCode < 500) && (statusCode != HttpStatusCode.NotModified);
      }
    }

    /**
      * Checks to see if the specified user ID is already in use.
      * 
      * <returns>Whether or not the specified user ID is unique.</returns>
      */
    public static Boolean CheckID(String userID) {
      URLBuilder req = new URLBuilder(String.Format("https://{0}/dupeUser.ws", Main.config.HTTPServer));
      req.AddParameter("id", userID);
      req.AddParameter("fmt", "xml");
      try {
        XmlDocument doc = new XmlDocument { XmlResolver = null };
        doc.LoadXml(req.Execute().Body);
        if(Main.config.NetworkValidated == NetworkStatus.Unknown)
          Main.config.NetworkValidated = NetworkStatus.Validated;
        // A missing available attribute counts as false. Every failure, including network errors
        // and bad XML, also returns false, the same answer as for an ID already in use.
        return Boolean.Parse(XMLTools.GetAttr(doc.DocumentElement, "available", "false"));
      } catch (Exception) { return false; }
    }

    /** 
      * Sends account registration info to fenviRex's servers.
      * 
      * <param name="encData">Data to send, encrypted with the server's public key.</param>
      * <returns>Response data from the server, or the error message.</returns>
      */
    public static String Register(String encData) {
      URLBuilder req = new URLBuilder(String.Format("https://{0}/register.ws", Main.config.HTTPServer));
      req.Method = URLMethod.POST;
      req.AddParameter("data", encData);
      try {
        WebResult res = req.Execute();
        if(Main.config.NetworkValidated == NetworkStatus.Unknown)
          Main.config.NetworkValidated = NetworkStatus.Validated;
        return res.Body;
      } catch(WebException ex) {
        // On a network or HTTP error, Error: followed by the exception message is returned in
        // place of the body. Callers must tell the two apart by content.
        return String.Format("Error: {0}", ex.Message);
      }
    }
    #endregion
  }
}
