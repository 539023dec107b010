// Stand-in for the serialiser's library GMSCJsonLibrary: only the members that this project calls.
using System;

namespace GMSCJsonLibrary
{
    /// <summary>
    /// Thrown when the JSON reader cannot read a file.
    /// </summary>
    public class GMSCJsonReaderException : Exception
    {
        public GMSCJsonReaderException(string message) : base(message) { }
    }
}
