/*
 * Holds one client's decoded identity, status, dates, roles and online networks. Static helpers
 * convert dates to epoch milliseconds, test validity and list volume identifiers read through WMI.
 */
using System;
using System.Collections.Generic;
using System.Management;

namespace FenviRex {

  public sealed class ClientKey {
    public ClientKey() {}

    public int ID { get; set; }
    public string User { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string AuthInfo { get; set; }
    public UserStatus Status { get; set; }
    public string LocalInfo { get; set; }
    public DateTime Created { get; set; }
    public DateTime SubExpiry { get; set; }
    public DateTime KeyExpiry { get; set; }

    public void AddRole(string role) {
      _roles.Add(role);
    }
    public void AddNetwork(OnlineNetwork net) {
      _networks.Add(net);
    }
    public ICollection<OnlineNetwork> Networks {
      get {
        // Returns a new list, so callers cannot change the held set. The order follows the
        // SortedSet ordering of OnlineNetwork.
        return new List<OnlineNetwork>(_networks);
      }
    }

    /// <summary>
    /// Holding "Admin" passes every check, even for a null or empty role. Otherwise a null or empty
    /// role is never held.
    /// </summary>
    public bool HasRole(string role) {
      if (_roles.Contains("Admin"))
        return true;

      return !string.IsNullOrEmpty(role) && _roles.Contains(role);
    }

    public static long ToEpoch(DateTime dt) {
      // Gives milliseconds since the Unix epoch, the same scale KeyReader uses to turn the key's
      // created and expiry fields back into dates.
      return (long)(dt - EPOCH).TotalMilliseconds;
    }

    public static bool IsValid(ClientKey key) {
      return key != null && key.Status != UserStatus.Expired;
    }

    public static IList<string> LocalDriveInfo() {
      IList<string> list = new List<string>();
      var moSearch = new ManagementObjectSearcher("Select * from Win32_Volume");
      foreach (ManagementObject mo in moSearch.Get()) {
        var driveType = (uint)mo["DriveType"];
        if (driveType != 3)
          continue;

        var devId = mo["DeviceID"] as string;
        // Takes the text between the first pair of braces in DeviceID, so an ID containing {abc}
        // yields abc.
        int start = devId.IndexOf('{') + 1;
        int end = devId.IndexOf('}', start) - start;
        string volumeSerial = devId.Substring(start, end);
        list.Add(volumeSerial);
      }
      return list;
    }

    private static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    private readonly ICollection<string> _roles = new HashSet<string>();
    private readonly ICollection<OnlineNetwork> _networks = new SortedSet<OnlineNetwork>();
  }
}
