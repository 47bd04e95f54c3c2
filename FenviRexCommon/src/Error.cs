using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace FenviRex {
    /// <summary>
    /// Container class for application error information
    /// </summary>
    [Serializable]
    public class Error {
    	/// <summary>
    	/// Holds extra diagnostics keyed by name; a later Add with the same key replaces the
    	/// earlier value.
    	/// </summary>
    	readonly IDictionary<string, object> _additionalData = new Dictionary<string, object>();

        /// <summary>
        /// Date and time (UTC) error created.
        /// </summary>
        public DateTime Created { get; } = DateTime.UtcNow;

        /// <summary>
        /// Add system info to the error report.
        /// </summary>
        public SystemInfo SystemInformation { get; set; }

        /// <summary>
        /// Class constructor (general)
        /// </summary>
        /// <param name="title">Error title</param>
        /// <param name="e">Exception causing the error</param>
        public Error(string title, Exception e) {
            Title = title;
            // Exceptions raised through reflection arrive wrapped, so the inner exception is
            // unwrapped to report the real cause. A wrapper with no inner exception leaves
            // Exception null.
            Exception = e is TargetInvocationException ? e.InnerException : e;
            // When there is no exception, the title doubles as the message.
            Message = Exception?.Message ?? title;
        }

        /// <summary>
        /// Add info to the error, duplicate keys will be overwritten.
        /// </summary>
        /// <param name="key">Info key.</param>
        /// <param name="value">Info value.</param>
        /// <param name="doSerialize">True to serialize the input value, false to reference.</param>
        /// <exception cref="ArgumentException">Serialization of the input value must be enabled by setting doSerialize=true.</exception>
        public void Add(string key, object value, bool doSerialize = false) {
            // A serialize and deserialize round trip stores a deep snapshot, so later changes to
            // the caller's object do not change the report.
            if (doSerialize && value != null) {
                if (!value.GetType().IsSerializable) {
                    throw new ArgumentException($"{value.GetType().FullName} is not serializable (key={key})");
                }

                try {
                    using(var ms = new MemoryStream()) {
                        var bf = new BinaryFormatter();
                        bf.Serialize(ms, value);
                        ms.Seek(0, SeekOrigin.Begin);
                        value = bf.Deserialize(ms);
                    }
                }
                catch (SerializationException e) {
                    // If the round trip fails, the failure is recorded under a fixed key and the
                    // original reference is stored instead.
                    _additionalData["SerializationError"] = e;
                }
            }

            _additionalData[key] = value;
        }

        /// <summary>
        /// Class constructor (for exceptions)
        /// </summary>
        /// <param name="e">Exception causing the error</param>
        public Error(Exception e) : this(e.GetType().Name, e) {}

        /// <summary>
        /// Error title.
        /// </summary>
        public string Title { get; }

        /// <summary>
        /// Error message.
        /// </summary>
        public string Message { get; }

        /// <summary>
        /// True if this report is information, false if it is an actual error.
        /// </summary>
        public bool IsInfo { get; set; }

        /// <summary>
        /// Exception that caused the report.
        /// </summary>
        public Exception Exception { get; }

        /// <summary>
        /// Get a list of additional data keys.
        /// </summary>
        public ICollection<string> Keys => _additionalData.Keys;

        /// <summary>
        /// Get a stored value from the additional data.
        /// </summary>
        /// <param name="key">Storage key.</param>
        /// <param name="defaultValue">Value to return if no value at given key.</param>
        /// <returns>Stored data, or defaultValue if key does not exist.</returns>
        public object Get(string key, object defaultValue = null) {
            // Returns the default only when the key is absent; a stored null is returned as null.
            return !_additionalData.TryGetValue(key, out var value) ? defaultValue : value;
        }
    }
}
