/*
 * A PayloadException built from a message alone or with XML text, never with an inner exception.
 */
using System;

namespace FenviRex
{
	[Serializable]
	internal class PersistenceException : PayloadException
	{
		internal PersistenceException(string msg) : base(msg, (Exception) null, (string) null)
		{
		}

		internal PersistenceException(string msg, string xml) : base(msg, (Exception) null, xml)
		{
		}
	}
}
