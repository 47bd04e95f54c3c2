/*
 * Holds a read count and an accumulated time, set only through the constructor.
 */
using System;

namespace FenviRex {
   public class BridgeStatistics {
      public UInt64 TotalReads { get; private set; }
      public Double TotalTime { get; private set; }

      public BridgeStatistics(UInt64 reads, Double time) {
         TotalReads = reads;
         TotalTime = time;
      }
   }
}
