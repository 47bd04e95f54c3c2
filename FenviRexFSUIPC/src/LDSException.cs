/*
 * An exception that carries an LDSResult, with its message taken from LDS.GetError.
 */
using System;

namespace FenviRex.FSUIPC {
	[Serializable]
	internal class LDSException:Exception {
		public LDSException(LDSResult result):base(LDS.GetError(result)) {
			Result = result;
		}

		public LDSResult Result { get; }
	}
}
