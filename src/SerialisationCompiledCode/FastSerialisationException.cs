/*
 * Exception for fast serialisation failures that can carry the JSON reader exception behind it;
 * rewording an earlier exception keeps that reader exception.
 */
using GMSCJsonLibrary;
using System;

namespace SerialisationCompiledCode
{
    public class FastSerialisationException : Exception
    {
        /// <summary>
        /// Null when built from a message alone.
        /// </summary>
        public readonly GMSCJsonReaderException ReaderException;

        public FastSerialisationException(string message) : base (message) { }
        public FastSerialisationException(string message, GMSCJsonReaderException readerException) : base (message)
        {
            ReaderException = readerException;
        }
        /// <summary>
        /// Only ReaderException is carried over; the old exception is not set as InnerException.
        /// </summary>
        public FastSerialisationException(string newMessage, FastSerialisationException oldException) : base(newMessage) 
        {
            ReaderException = oldException.ReaderException;
        }
    }
}
