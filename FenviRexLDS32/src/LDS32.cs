/*
 * Serves requests that arrive through two named memory-mapped files and two named events. Each
 * round waits on the recv event, reads a command from the cmd view and acts on it through LDS. It
 * then overwrites the command with an ACK value of 1 and sets the send event. READ_DATA writes to
 * the data view before the ACK. The loop ends after acknowledging CLOSE, and the using blocks then
 * close the session and the mappings.
 */
using System;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;
using System.Threading;

namespace FenviRex.LDS32
{
	public class LDS32
	{
		/// <summary>
		/// OpenExisting does not create these events, so both must already exist under these Global
		/// names.
		/// </summary>
		private static readonly EventWaitHandle _lockR = EventWaitHandle.OpenExisting(@"Global\fenvirex.lds32.recv");
		private static readonly EventWaitHandle _lockS = EventWaitHandle.OpenExisting(@"Global\fenvirex.lds32.send");
		
		private static void Log(string msg)
		{
			Console.WriteLine("{0} LDSProxy {1}", DateTime.Now.ToString("HH:mm:ss.ffff"), msg);
		}

		private static void Main(string[] _)
		{
			try
			{
				// Connect to the LDS dispatch DLL.
				using (LDS lds = new LDS())
				using (MemoryMappedFile mmf = MemoryMappedFile.OpenExisting("fenvirex.lds32.data"))
				using (MemoryMappedFile cmf = MemoryMappedFile.OpenExisting("fenvirex.lds32.cmd"))
				using (MemoryMappedViewStream stm = mmf.CreateViewStream())
				using (MemoryMappedViewStream cms = cmf.CreateViewStream())
				{
					Log("Opened memory-mapped files");
					lds.Open();

					var cmd = new byte[4];
					bool looping = true;
					while (looping)
					{
						_lockR.WaitOne();
						// The command code is the 4 bytes at offset 0. For CONTROL, the control id
						// follows at offset 4 and its value at offset 8, all in the byte order
						// BitConverter uses on this machine.
						cms.Position = 0;
						cms.Read(cmd, 0, 4);
						var cmdCode = (LDSProxyCommand)BitConverter.ToInt32(cmd, 0);
						Log (String.Format("Received {0} proxy command", cmdCode));
						// If Open did not return OK, Connected is false from the first round, so
						// the first command of any kind ends the loop.
						if (!lds.Connected)
						{
							// The FS LDS API has probably been closed
							Log("Unexpected LDS API close");
							cmdCode = LDSProxyCommand.CLOSE;
						}
						switch (cmdCode)
						{
							case LDSProxyCommand.CONTROL:
								var qff = new byte[4];
								var val = new byte[4];
								cms.Read(qff, 0, 4);
								cms.Read(val, 0, 4);
								var qf = (LDSControl)BitConverter.ToInt32(qff, 0);
								var v = BitConverter.ToInt32(val, 0);
								Console.WriteLine("Sending Command {0} / {1}", qf, v);
							lds.SendCommand(qf, v);
							break;

							case LDSProxyCommand.READ_DATA:
								try
								{
									var data = lds.ReadData();
									var bytes = Serialize(data);
									stm.Position = 0;
									stm.Write(bytes, 0, bytes.Length);
								}
								catch (Exception e)
								{
									Console.WriteLine(e.Message);
								}
								break;

							case LDSProxyCommand.CLOSE:
								Log("Termination Requested");
								looping = false;
								break;
						}
							
						// ACK
						cms.Position = 0;
						cms.Write(BitConverter.GetBytes(1), 0, 4);
						_lockS.Set();
						Log("Sent ACK"); 
					}
				}
				
				Log("Shutting Down");
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
				Console.WriteLine(e.StackTrace);
                Environment.Exit(1);
            }
		}

		static byte[] Serialize(LDSData ld)
		{
			var size = Marshal.SizeOf(ld);
			var b = new byte[size];
			var p = Marshal.AllocHGlobal(size);
			Marshal.StructureToPtr(ld, p, true);
			Marshal.Copy(p, b, 0, size);
			Marshal.FreeHGlobal(p);
			return b;
		}
	}
}
