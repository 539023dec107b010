/*
 * Tests that GetSymbolicLink copies a resource's name and path into each kind of link. For List
 * and ResourceList sources it gives one link per item, in source order.
 */
using System.Collections.Generic;
using System.Linq;
using SolbeTec.Resources;
using SolbeTec.Resources.FastSerialisation;

namespace SerialisationCompiledCode.Tests
{
    public class ExtensionsForWriterTests
    {
        private static readonly ResourceBase A = new ResourceBase { name = "a", path = "x/a.yy" };
        private static readonly ResourceBase B = new ResourceBase { name = "b", path = "x/b.yy" };

        [Fact]
        public void ListsKeepOrderAndDuplicates()
        {
            // With B, A, B the repeated B gives a second link rather than being merged, and the
            // order is kept.
            ExtensionsForWriter.GetSymbolicLink(new List<ResourceBase> { B, A, B }, out List<ResourceSymbolicLink> fromList);
            ExtensionsForWriter.GetSymbolicLink(new ResourceList<ResourceBase> { B, A, B }, out List<ResourceSymbolicLink> fromResourceList);

            var expected = new[] { ("b", "x/b.yy"), ("a", "x/a.yy"), ("b", "x/b.yy") };
            Assert.Equal(expected, fromList.Select(link => (link.name, link.path)));
            Assert.Equal(expected, fromResourceList.Select(link => (link.name, link.path)));
        }

        [Fact]
        public void EachLinkKindTakesNameAndPath()
        {
            // The type of the out parameter chooses which link kind is built, and each kind gets
            // the same name and path from A.
            ExtensionsForWriter.GetSymbolicLink(A, out ResourceSymbolicLink resource);
            ExtensionsForWriter.GetSymbolicLink(A, out FolderSymbolicLink folder);
            ExtensionsForWriter.GetSymbolicLink(A, out TextureGroupsSymbolicLink textureGroup);
            ExtensionsForWriter.GetSymbolicLink(A, out AudioGroupsSymbolicLink audioGroup);

            Assert.Equal(("a", "x/a.yy"), (resource.name, resource.path));
            Assert.Equal(("a", "x/a.yy"), (folder.name, folder.path));
            Assert.Equal(("a", "x/a.yy"), (textureGroup.name, textureGroup.path));
            Assert.Equal(("a", "x/a.yy"), (audioGroup.name, audioGroup.path));
        }
    }
}
