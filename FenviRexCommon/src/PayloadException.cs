using System;

namespace FenviRex {
    /// <summary>
    /// Exception indicating an issue has occurred while processing data relevant to another process.
    /// Makes the affected data available for examination and capture.
    /// </summary>
    [Serializable]
    public abstract class PayloadException : Exception {
    	string _payload;

        /// <summary>
        /// The payload can be given here or assigned once later.
        /// </summary>
        protected PayloadException(string msg, Exception e = null, string p = null) : base(msg, e) {
            Payload = p;
        }

        /// <summary>
        /// Relevant data for the exception.
        /// </summary>
        public string Payload {
            get { return _payload; }
            // Write-once: the first non-null value wins and any later assignment is ignored.
            set {
                if (_payload == null) _payload = value;
            }
        }
    }
}
