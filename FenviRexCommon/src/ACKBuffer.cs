/*
 * Keeps two sets of numeric IDs, one pending and one received: Queue adds an ID to pending,
 * Receive moves it from pending to received, and Clear empties both. Each set is guarded by its
 * own lock.
 */
using System;
using System.Collections.Generic;

namespace FenviRex {
   public class ACKBuffer {
      private readonly ICollection<UInt32> IDs = new HashSet<UInt32>();
      private readonly ICollection<UInt32> ReceivedIDs = new HashSet<UInt32>();

      public Boolean IsWaitingFor(UInt32 ID) {
         lock (IDs) {
            return IDs.Contains(ID);
         }
      }

      public Boolean IsEmpty {
         get {
            lock (IDs) {
               return IDs.Count == 0;
            }
         }
      }

      public void Clear() {
         lock (IDs) {
            IDs.Clear(); lock (ReceivedIDs) { ReceivedIDs.Clear(); }
         }
      }

      public void Queue(UInt32 ID) {
         // Skips IDs that are already pending; the set would ignore a duplicate anyway.
         if (IsWaitingFor(ID)) { return; }

         lock (IDs) {
            IDs.Add(ID);
         }
      }

      public Boolean HasReceived(UInt32 ID) {
         lock (ReceivedIDs) {
            return ReceivedIDs.Contains(ID);
         }
      }

      /// <summary>
      /// An ID that was never queued is still recorded as received.
      /// </summary>
      public void Receive(UInt32 ID) {
         lock (IDs) {
            IDs.Remove(ID);
         }
         lock (ReceivedIDs) {
            ReceivedIDs.Add(ID);
         }
      }
   }
}
