using System;
using System.Net;
using System.Net.NetworkInformation;

namespace FenviRex
{
  /// <summary>
  /// IP probe utility.
  /// </summary>
  public class IPProbe : IComparable<IPProbe>
  {
    private readonly IPAddress _addr;
    private readonly Random _rnd = new Random();
    private Exception _error;
    /// <summary>
    /// MaxValue means no reply has been recorded. Latency reports it as -1, and CompareTo sorts
    /// such probes last.
    /// </summary>
    private long _resultTime = Int64.MaxValue;
    private IPStatus _result = IPStatus.Unknown;

    /// <summary>
    /// Creates an IP prober for a given address.
    /// </summary>
    /// <param name="addr">the IP</param>
    public IPProbe( IPAddress addr )
    {
      _addr = addr;
    }

    /// <summary>get the IP probe result</summary>
    public IPStatus Result { get { return _result; } }

    /// <summary>get the probe latency</summary>
    public long Latency { get { return ( _resultTime == Int64.MaxValue ) ? -1 : _resultTime; } }

    /// <summary>get the probe error, if any</summary>
    public Exception Error { get { return _error; } }

    /// <summary>
    /// Probes an IP, determining whether the address is online via
    /// ICMP echo request/reply packets, and capturing the latency
    /// time per ping reply or result.
    /// </summary>
    /// <param name="timeout">the timeout in ms to wait for a reply</param>
    /// <returns>the IP probe result code</returns>
    public IPStatus Probe( int timeout )
    {
      var data = new Byte[128];
      // Each probe sends a fresh 128-byte random payload.
      _rnd.NextBytes( data );
      var p = new Ping();
      try
      {
        // The probe uses a TTL of 48 and allows fragmentation.
        var pr = p.Send( _addr, timeout, data, new PingOptions( 48, false ) );
        _result = pr.Status;
        _resultTime = ( pr.Status == IPStatus.Success ) ? pr.RoundtripTime : Int64.MaxValue;
      } catch ( PingException e ) {
        // PingException wraps the real cause, so the inner exception is the one stored.
        _error = e.InnerException;
        _result = IPStatus.IcmpError;
      } catch ( Exception ex ) {
        // For any other exception, _result keeps the value from the previous probe.
        _error = ex;
      }

      return _result;
    }

    /// <summary>
    /// Compares this IP probe to another, per response time.
    /// </summary>
    /// <param name="ip2">the second IP probe</param>
    /// <returns>the ordering between the two probes</returns>
    public int CompareTo(IPProbe ip2)
    {
      // A lower round-trip time sorts first.
      return _resultTime.CompareTo ( ip2._resultTime );
    }

    /// <summary>the hash value of this IP address</summary>
    public override int GetHashCode ()
    {
      return _addr.GetHashCode();
    }
  }
}
