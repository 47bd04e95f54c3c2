/*
 * Checks a server for a newer AIRAC navigation data cycle than the one passed to the constructor.
 * Each cycle is handled as a whole number. CheckForUpdate sends an authenticated GET and reads the
 * first line of the reply as the latest cycle. It keeps the outcome in LastCheck and the reply
 * text in LatestAIRAC.
 */
namespace FenviRex
{
    using System;
    using System.IO;
    using System.Net;

    /// <summary>
    /// AIRAC cycle update checker.
    /// </summary>
    public class AIRACUpdate : UpdateChecker
    {
        readonly string _currentAIRAC;
        string _latestAIRAC;
        bool _lastResult;

        public AIRACUpdate(string currentCycle)
        {
            this._currentAIRAC = currentCycle;
        }

        public bool UseSSL { get; set; }

        public string LatestAIRAC
        {
            get { return _latestAIRAC; }
        }

        /// <summary>
        /// Gets the last update results. Returns true if an update is/was available.
        /// </summary>
        public bool LastCheck
        {
            get { return _lastResult; }
        }

        public bool CheckForUpdate()
        {
            int airac = 0;
            bool force = false;
            // If the current cycle is missing or not numeric, airac stays 0 and force makes any
            // successful reply count as an update.
            if (string.IsNullOrEmpty(_currentAIRAC) || !int.TryParse(_currentAIRAC, out airac))
            {
                force = true;
            }

            Uri url = new Uri("https://" + Main.config.HTTPServer + "/airacversion.ws");
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);

            req.Method = "GET";
            req.Credentials = Main.config.Credentials;
            req.UserAgent = Main.GetResourceString("str102") + " v" + Main.config.Version.ToString();
            req.PreAuthenticate = true;
            // Both timeouts are in milliseconds: 4.5 s to get a response, then 2.5 s for each
            // read.
            req.Timeout = 4500;
            req.ReadWriteTimeout = 2500;

            try
            {
                using (HttpWebResponse res = (HttpWebResponse)req.GetResponse())
                using (Stream rxstream = res.GetResponseStream())
                using (StreamReader sr = new StreamReader(rxstream))
                {
                    _latestAIRAC = sr.ReadLine();
                }

                // For example, a current cycle of 2301 and a reply of 2302 gives true. When force
                // is set, the short-circuit skips int.Parse, so even a non-numeric reply counts as
                // an update.
                _lastResult = (force || int.Parse(_latestAIRAC) > airac);
            }
            catch (Exception)
            {
                // A network error or a non-numeric reply both report no update. LatestAIRAC can
                // still hold the text that was read.
                _lastResult = false;
            }

            return _lastResult;
        }
    }
}
