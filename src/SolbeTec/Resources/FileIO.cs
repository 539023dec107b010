/*
 * Wraps System.IO calls that take the folder or file name of a path, join two paths, or read a
 * file's bytes.
 */
using System.IO;

namespace SolbeTec.Resources
{
    public static class FileIO
    {
        public static string FolderName(string path) => Path.GetDirectoryName(path);

        public static string GetFileName(string path) => Path.GetFileName(path);

        public static string PathCombine(string first, string second) => Path.Combine(first, second);

        public static byte[] ReadDataFile(string path) => File.ReadAllBytes(path);
    }
}
