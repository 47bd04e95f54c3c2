/*
 * An exception that carries only a message, thrown from within this assembly.
 */
using System;

namespace FenviRex
{
    [Serializable]
    class StartupException : Exception
    {
        internal StartupException(string msg) : base(msg) { }
    }
}
