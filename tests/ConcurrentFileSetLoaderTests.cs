/*
 * Tests the concurrent file-set loader on three in-memory files, where each file is the list of
 * paths it references, and a and b reference each other. The tests expect each reachable file to
 * load once despite the cycle. A failing load should throw the loader's exception, with a message
 * that starts with the path's full form. Lookups should throw when no worker is given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SerialisationCompiledCode.Tests
{
    public class ConcurrentFileSetLoaderTests
    {
        // Each file is the list of paths it references; "a" and "b" reference each other.
        private static readonly Dictionary<string, string[]> Files = new Dictionary<string, string[]>
        {
            ["a"] = new[] { "b", "c" },
            ["b"] = new[] { "a" },
            ["c"] = new string[0],
        };

        /// <summary>
        /// Starts at "a". The third argument reports a file's references by calling
        /// onReferenceFound once per path. The fourth builds the "root/" form that the expected
        /// messages begin with.
        /// </summary>
        private static ConcurrentFileSetLoader<string[], string> Load(int workers, Func<string, string[]> loadFile)
        {
            return ConcurrentFileSetLoader<string[], string>.Load("a", workers,
                path => Task.Run(() => loadFile(path)),
                (file, onReferenceFound) => Array.ForEach(file, onReferenceFound),
                path => "root/" + path);
        }

        [Fact]
        public void LoadsEachReachableFileOnceThroughACycle()
        {
            int loads = 0;
            var fileSet = Load(2, path => { Interlocked.Increment(ref loads); return Files[path]; });

            var seen = new List<string>();
            fileSet.ForEachLoadedFile((path, file) => seen.Add(path));
            Assert.Equal(new[] { "a", "b", "c" }, seen.OrderBy(path => path));
            // Three loads for three files: reaching a again through b must not load it a second
            // time.
            Assert.Equal(3, loads);
            Assert.Same(Files["a"], fileSet.InitialFile);
            Assert.Same(Files["c"], fileSet.GetFileByRelativePath("c"));
            // A path that no file references throws rather than giving null. The message starts
            // with "root/d: ".
            var e = Assert.Throws<ConcurrentFileSetLoaderException>(() => fileSet.GetFileByRelativePath("d"));
            Assert.StartsWith("root/d: ", e.Message);
        }

        [Fact]
        public void AFailingLoadThrowsNamingThePath()
        {
            var e = Assert.Throws<ConcurrentFileSetLoaderException>(() =>
                Load(2, path => path == "c" ? throw new IOException("unreadable") : Files[path]));
            // The IOException text follows the full path and a colon.
            Assert.Equal("root/c: unreadable", e.Message);
        }

        [Fact]
        public void WithZeroWorkersLookupsThrow()
        {
            var fileSet = Load(0, path => Files[path]);
            Assert.Throws<ConcurrentFileSetLoaderException>(() => fileSet.InitialFile);
            // Assert.Throws matches the exact type, so iterating is expected to throw Exception
            // itself, not the loader's exception.
            Assert.Throws<Exception>(() => fileSet.ForEachLoadedFile((path, file) => { }));
        }
    }
}
