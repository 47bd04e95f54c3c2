/*
 * Asks the server whether an incremental application update exists for this version, channel and
 * build. CheckForUpdate must run before LastCheck or IsMandatory mean anything. A 200 OK reply
 * means an update is available, and the reply's X-Force-Upgrade header marks it mandatory.
 * InstallerURL only builds the download address and fetches nothing.
 */
namespace FenviRex
{
    using System;
    using System.Net;
    using System.Text;

    /// <summary>
    /// Application update checker for incremental updates.
    /// </summary>
    class IncrementalUpdate : UpdateChecker
    {
        readonly UpdateChannel _ch;
        bool _lastResult;
        bool _isMandatory;

        public IncrementalUpdate(UpdateChannel ch)
        {
            _ch = ch;
        }

        public string UpdateCheckURL
        {
            get
            {
                // The channel is formatted with its enum name, giving a query such as
                // version=...&channel=Beta&build=....
                StringBuilder sb = new StringBuilder("https://{0}/incUpdateCheck.ws?version={1}&channel={2}&build={3}");
                return string.Format(
                    sb.ToString(),
                    Main.config.HTTPServer,
                    Main.config.Version,
                    _ch,
                    Main.config.Build);
            }
        }

        public string InstallerURL
        {
            get
            {
                // The bool formats as "True" or "False", so the beta query value is one of those
                // two words.
                return string.Format("https://{0}/incUpdate.ws?beta={1}", Main.config.HTTPServer, (_ch == UpdateChannel.Beta));
            }
        }

        /// <summary>
        /// Gets the last update results. Returns true if an update is/was available.
        /// </summary>
        public bool LastCheck
        {
            get { return _lastResult; }
        }

        /// <summary>
        /// Gets a value indicating whether and update is mandatory or not.
        /// </summary>
        public bool IsMandatory
        {
            get
            {
                // A mandatory flag left from an earlier check is hidden once the latest check
                // finds no update.
                return _lastResult && _isMandatory;
            }
        }

        public bool CheckForUpdate()
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(UpdateCheckURL);
            req.Method = "GET";
            req.Credentials = Main.config.Credentials;
            req.UserAgent = string.Format("{0} v{1}", Main.GetResourceString("str102"), Main.config.Version);
            req.PreAuthenticate = true;
            req.Timeout = 4500;
            req.ReadWriteTimeout = 2500;

            try
            {
                using (HttpWebResponse res = (HttpWebResponse)req.GetResponse())
                {
                    // Any other status that GetResponse returns without throwing counts as no
                    // update.
                    _lastResult = (res.StatusCode == HttpStatusCode.OK);
                    // A missing or unparsable header makes TryParse set _isMandatory to false.
                    // Only text such as "true" (any case) marks the update mandatory.
                    bool.TryParse(res.GetResponseHeader("X-Force-Upgrade"), out _isMandatory);
                }
            }
            catch (WebException)
            {
                // Only WebException is caught; other exceptions reach the caller. _isMandatory
                // keeps its old value here, but IsMandatory masks it because _lastResult is false.
                _lastResult = false;
            }

            return _lastResult;
        }
    }
}
