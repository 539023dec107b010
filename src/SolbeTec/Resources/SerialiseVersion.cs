using System;

namespace SolbeTec.Resources
{
    public struct SerialiseVersion
    {
        public int major;
        public int minor;

        /// <summary>
        /// "1.2" gives major 1 and minor 2; the empty string gives 0.0; any other text throws
        /// FormatException.
        /// </summary>
        public static SerialiseVersion Parse(string s)
        {
            if (s == "")
            {
                return new SerialiseVersion();
            }
            string[] parts = s.Split('.');
            if (parts.Length != 2)
            {
                throw new FormatException($"Not a version: '{s}'.");
            }
            return new SerialiseVersion { major = int.Parse(parts[0]), minor = int.Parse(parts[1]) };
        }
    }
}
