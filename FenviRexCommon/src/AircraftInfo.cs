/*
 * Holds one aircraft's configuration: engine, weight and autopilot data, fuel tanks kept in Tank
 * order, payload stations, exit types, capability flags, and an aircraft path stored split into a
 * directory and a file name. Getters derive paths, summed payload weight and exit lists from these
 * stored parts. Aircraft compare by ReloadCount alone.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace FenviRex {
   [Serializable]
   public class AircraftInfo : IComparable<AircraftInfo> {
      /// <summary>
      /// A value of -1 means not set yet; BaseAGL accepts only the first value written while it is
      /// still -1.
      /// </summary>
      private Int16 acAGL = -1;

      private readonly IList<PayloadStation> _payload = new List<PayloadStation>();
      private readonly IDictionary<Tank, FuelTank> _tanks = new SortedDictionary<Tank, FuelTank>();
      private readonly IDictionary<Int16, ExitType> exitTypes = new Dictionary<Int16, ExitType>();
      private String _airP = String.Empty;
      private String _airF;

      public AircraftSDK      SDK             { get; set; }
      public EngineType       EngineType;
      public Int16            EngineCount;
      public AutopilotType    AutoPilot       { get; set; }
      public Int32            ZeroFuelWeight  { get; set; }
      public Int32            MaxGrossWeight  { get; set; }
      public Int16            ReloadCount     { get; set; }
      public Int32            UTCDelta        { get; set; }
      public String           Code { get; set; } = String.Empty;
      public SimCapabilities  Capabilities    { get; set; }
      public ushort           PayloadCount    { get; set; }
      public Int32            EyepointDistance { get; set; } = 75;
      
      public String AIRPath {
         // Returns empty until the setter has stored a directory, even when a bare file name was
         // set.
         get { return !String.IsNullOrEmpty(_airP) ? Path.Combine(_airP, _airF) : String.Empty; }
         set {
            // Null or empty input is ignored and the previous path kept; a bare file name stores
            // the name with an empty directory.
            if (!String.IsNullOrEmpty(value)) {
               _airF = Path.GetFileName(value);
               String _dirName = Path.GetDirectoryName(value);
               _airP = String.IsNullOrEmpty(_dirName) ? String.Empty : _dirName;
            }
         }
      }

      public DateTime         Created { get; } = DateTime.Now;

      public String AIRFile {
         get { return !String.IsNullOrEmpty(_airF) ? _airF : String.Empty; }
      }

      private String tailCode = "N/A";

      public String TailCode {
         get { return tailCode; }
         // Null or empty values keep the current code, so it stays N/A until a real value arrives.
         set { tailCode = String.IsNullOrEmpty(value) ? tailCode : value; }
      }
      
      public String AircraftPath {
         get { return _airP; }
      }

      public String AircraftDirectory {
         get {
            // Takes the last path segment: a directory of a\b\c yields c.
            return !String.IsNullOrEmpty(_airP) ? _airP.Substring(_airP.LastIndexOf(Path.DirectorySeparatorChar) + 1) : String.Empty;
         }
      }

      // YIKES! Need this to allow for 'lazy' parsing of the AGL
      //        altitude when in the Quick Reference module.
      public Int16 BaseAGL {
         get { return acAGL; }
         set {
            if (acAGL == -1) { // Only write once!
               acAGL = value;
            }
         }
      }

      public IEnumerable<Tank> Tanks {
         get { return _tanks.Keys; }
      }

      public IEnumerable<PayloadStation> PayloadStations {
         get { return _payload; }
      }

      public UInt32 GetWeight(PayloadType pt) {
         UInt32 totalWeight = 0;

         foreach (var stn in _payload) {
            // Only positive weights are added, so the cast to unsigned never receives a negative
            // value.
            if (stn.Type == pt && stn.Weight > 0) {
               totalWeight += (UInt32)stn.Weight;
            }
         }

         return totalWeight;
      }

      public Boolean HasCapability(SimCapabilities sc) {
         // True if any bit of sc is set, not only when all are.
         return (Capabilities & sc) != 0;
      }

      public void AddTank(FuelTank ft) {
         // Assigning through the indexer replaces a tank of the same type instead of throwing.
         _tanks[ft.Type] = ft;
      }

      public void AddPayload(PayloadStation stn) {
         _payload.Add(stn);
      }

      public void SetExit(Int16 exitNumber, ExitType type) {
         if (exitTypes.ContainsKey(exitNumber)) {
            exitTypes.Remove(exitNumber);
         }

         // Only exits 1 to 4 are stored; any other number just removes an existing entry.
         if (exitNumber > 0 && exitNumber < 5) {
            exitTypes.Add(exitNumber, type);
         }
      }

      public IList<Int16> GetExits(ExitType type) {
         IList<Int16> found = new List<Int16>();

         foreach (var pair in exitTypes.Keys) {
            // ExitType.ALL matches every stored exit.
            if (exitTypes[pair] == type || type == ExitType.ALL) {
               found.Add(pair);
            }
         }

         return found;
      }

      public FuelTank GetTank(Tank t) {
         return _tanks.ContainsKey(t) ? _tanks[t] : null;
      }

      public Boolean HasTank(Tank t) {
         return _tanks.ContainsKey(t);
      }

      public void RemoveCapability(SimCapabilities sc) {
         Capabilities &= ~sc;
      }

      public Int32 CompareTo(AircraftInfo ai2) {
         return ReloadCount.CompareTo(ai2.ReloadCount);
      }
   }
}
