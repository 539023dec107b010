/*
 * Writes a small project to a fresh temporary folder, loads it through LoadProject with the YY
 * parser, runs the post-load job, and checks how links resolve and how failures surface. In the
 * base files, p.yyp lists b before a and holds one folder, one audio group and one texture group.
 * Object a links to all three, to b and to its nested child n; object b has the project as its
 * parent. Each test alters files through Load. xUnit makes a new instance per test and calls
 * Dispose after it, so every test gets its own folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GeneratedParser;
using SolbeTec.Resources;

namespace SerialisationCompiledCode.Tests
{
    public class LoadProjectTests : IDisposable
    {
        /// <summary>
        /// A new GUID folder for each test instance keeps tests from seeing each other's files.
        /// </summary>
        private readonly string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        // JSON with ' for ", so that the files stay readable here.
        private static readonly Dictionary<string, string> Files = new Dictionary<string, string>
        {
            ["p.yyp"] = "{'resourceType': 'GMProject', 'name': 'p'," +
                " 'Folders': [{'resourceType': 'GMFolder', 'name': 'F', 'path': 'folders/F.yy'}]," +
                " 'AudioGroups': [{'resourceType': 'GMAudioGroup', 'name': 'ag', 'path': 'audiogroups/ag'}]," +
                " 'TextureGroups': [{'resourceType': 'GMTextureGroup', 'name': 'tg', 'path': 'texturegroups/tg'}]," +
                " 'resources': [{'id': {'name': 'b', 'path': 'b.yy'}}, {'id': {'name': 'a', 'path': 'a.yy'}},],}",
            ["a.yy"] = "{'resourceType': 'GMObject', 'name': 'a', 'parent': {'name': 'F', 'path': 'folders/F.yy'}," +
                " 'audioGroup': {'name': 'ag', 'path': 'audiogroups/ag'}, 'textureGroup': {'name': 'tg', 'path': 'texturegroups/tg'}," +
                " 'other': {'name': 'b', 'path': 'b.yy'}, 'list': [{'name': 'b', 'path': 'b.yy'}, {'name': 'n', 'path': 'a.yy'}]," +
                " 'child': {'resourceType': 'GMChild', 'name': 'n'}}",
            ["b.yy"] = "{'resourceType': 'GMObject', 'name': 'b', 'parent': {'name': 'p', 'path': 'p.yyp'}}",
        };

        /// <summary>
        /// Writes the files, with a replacement or an extra file for each change (null leaves the
        /// file out), then loads and links the project.
        /// </summary>
        private GMProject Load(params (string path, string json)[] changes)
        {
            // Copies the shared table so that changes stay within this test.
            var files = new Dictionary<string, string>(Files);
            foreach (var (path, json) in changes)
            {
                files[path] = json;
            }
            foreach (var (path, json) in files.Where(file => file.Value != null))
            {
                Directory.CreateDirectory(Path.Combine(Folder, Path.GetDirectoryName(path)));
                File.WriteAllText(Path.Combine(Folder, path), json.Replace('\'', '"'));
            }
            // Only the .yyp is named. The other files are loaded by following references; for
            // example, c.yy in a later test is reached only through b's link to it.
            var (project, postLoadJob) = SerialisationClient.LoadProject(Path.Combine(Folder, "p.yyp"), 2, YYParser.ParseResourceBaseFile);
            postLoadJob();
            return project;
        }

        public void Dispose()
        {
            if (Directory.Exists(Folder))
            {
                Directory.Delete(Folder, true);
            }
        }

        [Fact]
        public void LoadProjectLinksEveryKindOfLink()
        {
            GMProject project = Load();
            // Storage follows the weights in p.yyp, which list b before a, so a comes second.
            var a = (GenericResource) project.storage[1];
            var b = (GenericResource) project.storage[0];
            var n = (ResourceBase) a.members["child"];

            Assert.Equal(new[] { "b", "a" }, project.storage.Select(res => res.name));
            Assert.Equal(new[] { 0, 1 }, project.resources.Select(weight => weight.order));
            Assert.Equal(new[] { b, a }, project.resources.Select(weight => weight.id));
            // Resolving a's parent link also adds a to that folder's references.
            Assert.Same(project.Folders[0], a.parent);
            Assert.Equal(new[] { a }, project.Folders[0].references);
            // b's parent link names the .yyp itself, so it resolves to the project.
            Assert.Same(project, b.parent);
            // n has no parent member; it is parented to a because a encloses it in a.yy.
            Assert.Same(a, n.parent);
            Assert.Equal(new[] { n }, a.references);
            Assert.Same(project.AudioGroups[0], a.members["audioGroup"]);
            Assert.Same(project.TextureGroups[0], a.members["textureGroup"]);
            Assert.Same(b, ((IdReference) a.members["other"]).resource);
            // The link to n in a.yy finds a nested resource by name, not just a file's root
            // resource.
            Assert.Equal(new[] { b, n }, (List<ResourceBase>) a.members["list"]);
            Assert.True(project.PatchingDone);
            // After a successful load, the global flag is expected to be cleared again.
            Assert.False(ProjectInfo.UsingGMSCSerialiser);
        }

        [Theory]
        [InlineData("parent", "LINK: Cannot find folder of path 'folders/G.yy'.")]
        [InlineData("audioGroup", "LINK: Cannot find audio group of path 'folders/G.yy'.")]
        [InlineData("textureGroup", "LINK: Cannot find texture group of path 'folders/G.yy'.")]
        public void ALinkWithNoTargetFails(string member, string message)
        {
            // b links to a folder path that no file declares. The message names the link kind,
            // which follows from the member name.
            var e = Assert.Throws<FastSerialisationException>(() =>
                Load(("b.yy", $"{{'resourceType': 'GMObject', 'name': 'b', '{member}': {{'name': 'G', 'path': 'folders/G.yy'}}}}")));
            Assert.Equal(message, e.Message);
            // The flag is expected to be cleared even when linking throws.
            Assert.False(ProjectInfo.UsingGMSCSerialiser);
        }

        [Fact]
        public void AResourceLinkWithNoTargetFails()
        {
            // a.yy exists but declares no resource named x, so the lookup by name within that file
            // fails.
            var e = Assert.Throws<FastSerialisationException>(() =>
                Load(("b.yy", "{'resourceType': 'GMObject', 'name': 'b', 'other': {'name': 'x', 'path': 'a.yy'}}")));
            Assert.Equal("LINK: Name 'x' not found in 'a.yy'.", e.Message);
        }

        [Fact]
        public void AMissingOrBrokenFileFailsNamingIt()
        {
            var missing = Assert.Throws<ConcurrentFileSetLoaderException>(() => Load(("b.yy", null)));
            Assert.StartsWith(Path.Combine(Folder, "b.yy") + ": ", missing.Message);
            var broken = Assert.Throws<ConcurrentFileSetLoaderException>(() => Load(("b.yy", "{'name': ")));
            // For broken JSON, the expected message starts with the full path twice, followed by
            // the reader's error text.
            Assert.StartsWith(Path.Combine(Folder, "b.yy") + ": " + Path.Combine(Folder, "b.yy") + ": ", broken.Message);
        }

        [Fact]
        public void TwoResourcesOfTheSameNameFailInStorage()
        {
            // c.yy declares a second resource named a, which clashes in storage with the a from
            // a.yy.
            var e = Assert.Throws<FastSerialisationShouldNeverHappenException>(() =>
                Load(("c.yy", "{'resourceType': 'GMObject', 'name': 'a'}"),
                    ("b.yy", "{'resourceType': 'GMObject', 'name': 'b', 'other': {'name': 'a', 'path': 'c.yy'}}")));
            Assert.Equal("Failed to add resource to storage: path=c.yy name=a", e.Message);
        }

        [Fact]
        public void ANestedResourceInAFolderHasContradictoryParents()
        {
            // n gets one parent from being enclosed in b and another from its link to folder F,
            // and the two conflict.
            var e = Assert.Throws<FastSerialisationShouldNeverHappenException>(() =>
                Load(("b.yy", "{'resourceType': 'GMObject', 'name': 'b', 'child': {'resourceType': 'GMChild', 'name': 'n', 'path': 'b.yy'," +
                    " 'parent': {'name': 'F', 'path': 'folders/F.yy'}}}")));
            Assert.Equal("Contradictory setting of parent on GenericResource 'n' (b.yy)", e.Message);
        }

        [Fact]
        public void LoadResourceFileReturnsTheRootWithoutLinking()
        {
            // Only a.yy exists, so this load cannot rely on the files it links to. Its links and
            // its parent stay unset.
            Directory.CreateDirectory(Folder);
            File.WriteAllText(Path.Combine(Folder, "a.yy"), Files["a.yy"].Replace('\'', '"'));
            var a = (GenericResource) SerialisationClient.LoadResourceFile(Path.Combine(Folder, "a.yy"), YYParser.ParseResourceBaseFile);
            Assert.Equal("a", a.name);
            Assert.Null(((IdReference) a.members["other"]).resource);
            Assert.Null(a.parent);
        }
    }
}
