/*
 * Message-only exception type, kept apart from FastSerialisationException.
 */
using System;

namespace SerialisationCompiledCode
{
    public class FastSerialisationShouldNeverHappenException : Exception
    {
        public FastSerialisationShouldNeverHappenException(string message) : base(message) { }
    }
}
