using System;
using System.Net;
using System.Net.Sockets;

namespace FenviRex
{
  /// <summary>
  /// Network utilities.
  /// </summary>
  /// <remarks>
  /// <para>References:</para>
  /// <em>http://www.codeproject.com/Tips/386972/How-to-Fix-Method-Not-Found-Error-FindServicePoint</em>
  /// </remarks>
  public static class NetworkUtils
  {
    /// <summary>
    /// Checks whether the given address is the local machine. This checks
    /// both IPv4 and IPv6 types of addresses.
    /// </summary>
    /// <param name="addr">the address to check</param>
    /// <returns>true, if the address is "localhost"; false otherwise</returns>
    public static bool IsLocal( string addr )
    {
      // A null or empty address counts as local. "localhost" is matched case-sensitively, and IPv4
      // only matches the 127.0.0.x prefix.
      return string.IsNullOrEmpty(addr) || "localhost".Equals(addr) || addr.StartsWith("127.0.0.") || "::1".Equals(addr);
    }

    /// <summary>
    /// Sets the WebClient to use an IPv4 address for a given IP endpoint. This is useful
    /// if one wants to ping an address that is IPv4 on a dual-stack network that defaults
    /// to IPv6.
    /// </summary>
    /// <param name="sp">the service point of the web client; acquired either through WebRequest.FindServicePoint
    /// or via the newer HttpWebRequest.ServicePoint property</param>
    /// <param name="remoteIP">the IP endpoint address</param>
    /// <param name="retryCount">the number of retries that have been attempted</param>
    /// <returns>the IPEndpoint for the remote IP, using an IPv4 - if the actual IP
    /// was not IPv4, an exception is thrown</returns>
    /// <exception cref="System.InvalidOperationException">if the IP address was actually
    /// an IPv6 and not an IPv4 address</exception>
    public static IPEndPoint ForceBindIPv4( ServicePoint sp, IPEndPoint remoteIP, int retryCount )
    {
      // The signature matches ServicePoint.BindIPEndPointDelegate. Any address with port 0 lets
      // the OS choose the local IPv4 endpoint, and throwing aborts the connection.
      if ( remoteIP.AddressFamily == AddressFamily.InterNetwork )
        return new IPEndPoint ( IPAddress.Any, 0 );
      throw new InvalidOperationException ( string.Format ( "Not an IPv4 address - {0}", remoteIP.Address ) );
    }

    /// <summary>
    /// Sets the WebClient to use an IPv6 address for a given IP endpoint. This is useful
    /// if one wants to ping an address that is IPv6 on a dual-stack network that defaults
    /// to IPv4.
    /// </summary>
    /// <param name="sp">the service point of the web client; acquired either through WebRequest.FindServicePoint
    /// or via the newer HttpWebRequest.ServicePoint property</param>
    /// <param name="remoteIP">the IP endpoint address</param>
    /// <param name="retryCount">the number of retries that have been attempted</param>
    /// <returns>the IPEndpoint for the remote IP, using an IPv6 - if the actual IP
    /// was not IPv6, an exception is thrown</returns>
    /// <exception cref="System.InvalidOperationException">if the IP address was actually
    /// an IPv4 and not an IPv6 address</exception>
    public static IPEndPoint ForceBindIPv6( ServicePoint sp, IPEndPoint remoteIP, int retryCount )
    {
      // This is the IPv6 counterpart: it binds to IPv6Any on an OS-chosen port, or throws for any
      // other family.
      if ( remoteIP.AddressFamily == AddressFamily.InterNetworkV6 )
        return new IPEndPoint ( IPAddress.IPv6Any, 0 );
      throw new InvalidOperationException ( string.Format ( "Not an IPv6 address - {0}", remoteIP.Address ) );
    }
  }
}
