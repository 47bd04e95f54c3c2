/*
 * Command codes read from the cmd view: CONTROL 0, READ_DATA 1, CLOSE 2.
 */
namespace FenviRex.LDS32
{
	internal enum LDSProxyCommand
	{
		CONTROL,
		READ_DATA,
		CLOSE
	}
}
