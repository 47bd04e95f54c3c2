/*
 * A fixed-size marshallable message whose From and Text are inline character arrays of 256 and 64.
 * The constructor truncates them to 255 and 63 characters to leave room for the terminator, and it
 * always sets ID to 0.
 */
using System;
using System.Runtime.InteropServices;

namespace FenviRex.FSUIPC {
	[Serializable]
	internal struct VPilotMessage {
		public readonly MessageType Type { get; }
		public readonly UInt32 ID {get;}
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
		public string From;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
		public string Text;

		internal VPilotMessage(MessageType msgType, string from, string msg) {
			Type = msgType;
			From = from.Length>255 ? from.Substring(0, 255) : from;
			Text = msg.Length>63 ? msg.Substring(0, 63) : msg;
			ID = 0;
		}
	}
}
