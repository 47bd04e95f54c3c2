/*
 * Composes HTTP requests from a base URL and URL-encoded parameters, sends them with
 * HttpWebRequest and packs the status, body and headers into a WebResult. Parameters go in the
 * query string for GET and in a form-encoded body for POST. On every call, Execute reads
 * Main.config to choose the IPv4 bind delegate, Basic credentials, user agent and timeouts. Error
 * statuses surface as a WebException from GetResponse, and callers inspect its Response.
 */
using System;
using System.Net;
using System.IO;
using System.IO.Compression;
using System.Web;
using System.Collections.Generic;
using System.Text;

namespace FenviRex {
  /** Encapsulates a simple WebResponse. */
  public class WebResult {
    public readonly Int32 StatusCode;
    public readonly String Body;
    /// <summary>
    /// Header names keep the case the response gave them, and the default comparer makes GetHeader
    /// case-sensitive.
    /// </summary>
    private readonly IDictionary<String, String> _headers = new Dictionary<String, String>();
    
    /** Constructs a new WebResult. */
    public WebResult(Int32 code, String body, WebHeaderCollection hdrs) {
      StatusCode = code;
      Body = body;
      
      foreach (String key in hdrs.Keys) {
        // Get returns a comma-joined list when a header appears more than once.
        _headers[key] = hdrs.Get(key);
      }
    }

    /** Gets the value of the header with the specified name. */
    public String GetHeader(String name) {
      String val;
      _headers.TryGetValue(name, out val);
      // Returns null for a header that was not present.
      return val;
    }
  }

  /** Builds upon a URL to compose and execute a web request. */
  internal class URLBuilder {
    #region Members
    public String URL {
      get;
      private set;
    }
    public URLMethod Method {
      get;
      set;
    }
    public Boolean UseCredentials {
      private get;
      set;
    }
    /// <summary>
    /// Values are stored already URL-encoded. Adding the same name again replaces its value.
    /// </summary>
    private readonly IDictionary<String, String> _params;
    #endregion

    #region Methods
    /** Constructs a new URLBuilder. */
    public URLBuilder(String url) {
      URL = url;
      Method = URLMethod.GET;
      _params = new Dictionary<String, String>();
    }

    /** Adds the specified parameters to the request. */
    public void AddParameter(String name, String value) {
      // UrlEncode turns spaces into + and other special characters into lowercase percent escapes.
      _params[name] = HttpUtility.UrlEncode(value);
    }

    /** Executes the web request. */
    public WebResult Execute() {
      IList<String> rawParams = new List<String>();
      foreach (KeyValuePair<String, String> item in _params) {
        rawParams.Add(String.Format("{0}={1}", item.Key, item.Value));
      }
      // For GET the parameters are appended with '?', or with '&' to a URL that already holds a
      // query.
      HttpWebRequest req = (HttpWebRequest) WebRequest.Create((Method != URLMethod.POST && _params.Count > 0)
        ? String.Format("{0}{1}{2}", URL, URL.Contains("?") ? "&" : "?", String.Join("&", rawParams)) : URL);
      
      // Once the network is Validated, NetworkUtils.ForceBindIPv4 is set on the request's service
      // point, which requests to the same host share.
      if(Main.config.NetworkValidated == NetworkStatus.Validated)
        req.ServicePoint.BindIPEndPointDelegate = NetworkUtils.ForceBindIPv4;
      
      // Token authentication is used when a key exists, its status is not LIMITED and
      // UseCredentials is false. Otherwise the configured user name and password are sent. Both
      // are Base64 of ASCII text, so any non-ASCII character becomes ?.
      if(Main.config.Key != null && Main.config.Key.Status != UserStatus.LIMITED && !UseCredentials) {
        String cred = String.Format("{0}:{1}", Main.config.Key.User, Main.config.Key.AuthInfo);
        req.Headers.Add("Authorization", String.Format("BASIC {0}", Convert.ToBase64String(Encoding.ASCII.GetBytes(cred))));
        req.Headers.Add("fenviRex-Token-Auth", "true");
      } else {
        String cred = String.Format("{0}:{1}", Main.config.Credentials.UserName, Main.config.Credentials.Password);
        req.Headers.Add("Authorization", String.Format("BASIC {0}", Convert.ToBase64String(Encoding.ASCII.GetBytes(cred))));
      }
      
      req.Method = Method.ToString();
      req.UserAgent = String.Format("fenviRex v{0}.{1}", Main.config.Version, Main.config.Build);
      if (!Main.config.IsDebug) {
        // When IsDebug is false, the whole request is limited to 20.5 seconds and each read or
        // write to 12.5 seconds. In debug the HttpWebRequest defaults apply.
        req.Timeout = 20500;
        req.ReadWriteTimeout = 12500;
      }

      if (Method == URLMethod.POST) {
        req.ContentType = "application/x-www-form-urlencoded; charset=utf-8";
        // The body reuses the already encoded pairs. ContentLength must be set before the request
        // stream is opened.
        Byte[] formData = Encoding.UTF8.GetBytes(String.Join("&", rawParams));
        req.ContentLength = formData.Length;
        using (Stream reqStr = req.GetRequestStream()) {
          reqStr.Write(formData, 0, formData.Length);
        }
      }
      // GetResponse throws WebException for statuses of 400 and above, so a returned WebResult
      // normally carries a success status.
      using (HttpWebResponse res = req.GetResponse() as HttpWebResponse) {
        using (Stream resStr = res.GetResponseStream()) {
          using (StreamReader reader = new StreamReader(resStr)) {
            return new WebResult((Int32) res.StatusCode, reader.ReadToEnd(), res.Headers);
          }
        }
      }
    }
    #endregion
  }
}
