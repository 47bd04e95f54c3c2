using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace FenviRex
{
    /// <summary>
    /// Looks up the addresses of a host, with a time limit.
    /// </summary>
    public class DNSResult
    {
        private readonly string _host;
        private readonly List<IPAddress> _results = new List<IPAddress>();

        /// <summary>
        /// The host may carry a ":port", which is ignored for the lookup.
        /// </summary>
        public DNSResult(string host)
        {
            _host = StripPort(host ?? string.Empty);
        }

        /// <summary>
        /// The host name looked up.
        /// </summary>
        public string Host
        {
            get { return _host; }
        }

        /// <summary>
        /// The addresses found by the last search, IPv4 first.
        /// </summary>
        public IList<IPAddress> Results
        {
            get { return _results.AsReadOnly(); }
        }

        /// <summary>
        /// Looks the host up, waiting at most the given milliseconds. True if any address was
        /// found in time.
        /// </summary>
        public bool Search(int timeout)
        {
            _results.Clear();
            if (string.IsNullOrEmpty(_host))
                return false;

            IPAddress literal;
            if (IPAddress.TryParse(_host, out literal))
            {
                _results.Add(literal);
                return true;
            }

            try
            {
                IAsyncResult ar = Dns.BeginGetHostAddresses(_host, null, null);
                if (!ar.AsyncWaitHandle.WaitOne(timeout))
                    return false;

                IPAddress[] addrs = Dns.EndGetHostAddresses(ar);
                foreach (IPAddress a in addrs)
                {
                    if (a.AddressFamily == AddressFamily.InterNetwork)
                        _results.Add(a);
                }
                foreach (IPAddress a in addrs)
                {
                    if (a.AddressFamily != AddressFamily.InterNetwork)
                        _results.Add(a);
                }
            }
            catch (SocketException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
            return _results.Count > 0;
        }

        private static string StripPort(string host)
        {
            host = host.Trim();
            // "[::1]:8443" or "[::1]" for a bracketed IPv6 literal
            if (host.StartsWith("["))
            {
                int end = host.IndexOf(']');
                return end > 0 ? host.Substring(1, end - 1) : host;
            }

            // A single colon separates a port; more than one is a bare IPv6 literal.
            int colon = host.IndexOf(':');
            if (colon > 0 && colon == host.LastIndexOf(':'))
                return host.Substring(0, colon);
            return host;
        }
    }
}
