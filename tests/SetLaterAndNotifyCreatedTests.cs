/*
 * Tests what SetLater and NotifyCreated record in the YYFileUnit carried by the context, before
 * any linking. SetLater files each link under its kind, and only resource links name files to
 * load. NotifyCreated declares resources, records the root, and pairs a resource with the
 * innermost entry of the stack only when that entry is a resource.
 */
using System.Collections.Generic;
using GMSCLibrary;
using SolbeTec.Resources;
using SolbeTec.Resources.FastSerialisation;

namespace SerialisationCompiledCode.Tests
{
    public class SetLaterAndNotifyCreatedTests
    {
        public static GMSCUserDeserialisationContext Context(YYFileUnit fileUnit)
        {
            return new GMSCUserDeserialisationContext { UserContextObject = fileUnit };
        }

        [Fact]
        public void EachLinkKindIsRecordedAndOnlyResourceLinksReferenceFiles()
        {
            var fileUnit = new YYFileUnit("a.yy");
            var context = Context(fileUnit);
            var resource = new ResourceBase();
            SerialisationClient.SetLater<ResourceBase>(new ResourceSymbolicLink { path = "b.yy" }, resource, target => { }, context);
            SerialisationClient.SetLater<ResourceBase>(new FolderSymbolicLink { path = "folders/f.yy" }, resource, target => { }, context);
            SerialisationClient.SetLater<ResourceBase>(new AudioGroupsSymbolicLink { path = "audiogroups/a" }, resource, target => { }, context);
            SerialisationClient.SetLater<ResourceBase>(new TextureGroupsSymbolicLink { path = "texturegroups/t" }, resource, target => { }, context);
            SerialisationClient.SetLater<List<ResourceBase>, ResourceBase>(
                new List<ResourceSymbolicLink> { new ResourceSymbolicLink { path = "c.yy" } }, resource, list => { }, context);
            // An empty link list is passed too; only one list entry is expected below, so it is
            // not recorded.
            SerialisationClient.SetLater<List<ResourceBase>, ResourceBase>(
                new List<ResourceSymbolicLink>(), resource, list => { }, context);

            // Each membership entry is a pair whose first item is the link.
            Assert.Equal("folders/f.yy", Assert.Single(fileUnit.FolderMemberships).Item1.path);
            Assert.Equal("audiogroups/a", Assert.Single(fileUnit.AudioGroupMemberships).Item1.path);
            Assert.Equal("texturegroups/t", Assert.Single(fileUnit.TextureGroupMemberships).Item1.path);
            Assert.Single(fileUnit.OutwardLinksToResources);
            Assert.Single(fileUnit.OutwardLinksToListsOfResources);
            var referenced = new List<string>();
            // Referenced paths come only from resource links and resource-list links, in the order
            // they were recorded.
            YYFileUnit.ForEachReferencedFilePath(fileUnit, referenced.Add);
            Assert.Equal(new[] { "b.yy", "c.yy" }, referenced);
        }

        [Fact]
        public void NotifyCreatedDeclaresResourcesAndPairsOnlyResourceParents()
        {
            var fileUnit = new YYFileUnit("a.yy");
            var context = Context(fileUnit);
            var root = new ResourceBase { name = "same" };
            var nested = new ResourceBase { name = "same" };
            var inPlainObject = new ResourceBase { name = "other" };
            SerialisationClient.NotifyCreated(nested, context, new List<object> { root });
            SerialisationClient.NotifyCreated(inPlainObject, context, new List<object> { root, new object() });
            SerialisationClient.NotifyCreated(root, context, new List<object>());

            // inPlainObject's innermost enclosing entry is a plain object, so it yields no pair.
            Assert.Equal((root, nested), Assert.Single(fileUnit.ParentSettingNeeded));
            Assert.Same(root, fileUnit.RootResource);
            // Both root and nested are named "same"; the lookup is expected to return root.
            Assert.Same(root, fileUnit.FindByName("same"));
            Assert.Null(fileUnit.FindByName("missing"));
        }

        [Fact]
        public void NotifyCreatedBuildsATileMapGridWithoutDeclaringIt()
        {
            var fileUnit = new YYFileUnit("a.yy");
            var tileMap = new TileMap { width = 3, height = 2, tiles = new List<int> { 1, 2, 3, 4, 5, 6 } };
            // For a 3 by 2 map, the index row * width + column puts tiles[3] = 4 at row 1, column
            // 0, giving rows {1,2,3} and {4,5,6}. TileMap is not a ResourceBase, so nothing is
            // declared.
            SerialisationClient.NotifyCreated(tileMap, Context(fileUnit), new List<object>());

            Assert.Equal(new[,] { { 1, 2, 3 }, { 4, 5, 6 } }, tileMap.grid);
            Assert.Empty(fileUnit.ResourceBaseDeclarations);
        }
    }
}
