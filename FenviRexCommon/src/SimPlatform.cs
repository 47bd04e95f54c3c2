/*
 * Describes the simulator platform type, its bitness, and simulator, plugin and bridge versions.
 */
using System;

namespace FenviRex {
   public class SimPlatform {
      public PlatformType Platform { get; set; }
      public Boolean Is64Bit { get; set; }
      public Version VersionInfo { get; set; }
      public Version PluginInfo { get; set; }
      public Version BridgeInfo { get; set; }
   }
}
