/*
 * Tests the resource model without any files. It covers how FastSerialisationException exposes the
 * JSON reader error, how GMProject storage treats duplicate names, and how storage is sorted by
 * weights.
 */
using System.Collections.Generic;
using GMSCJsonLibrary;
using SolbeTec.Resources;

namespace SerialisationCompiledCode.Tests
{
    public class ResourceModelTests
    {
        [Fact]
        public void FastSerialisationExceptionKeepsTheReaderExceptionWhenRewrapped()
        {
            var readerException = new GMSCJsonReaderException("(1,2) bad token");
            var rewrapped = new FastSerialisationException("outer", new FastSerialisationException("inner", readerException));
            // ReaderException reaches through two levels of wrapping to the reader exception,
            // while Message stays the outer text.
            Assert.Same(readerException, rewrapped.ReaderException);
            Assert.Equal("outer", rewrapped.Message);
        }

        [Fact]
        public void StorageRefusesADuplicateNameUnlessReplacing()
        {
            var project = new GMProject();
            var first = new ResourceBase { name = "a" };
            var second = new ResourceBase { name = "a" };
            Assert.True(project.AddResourceToStorage(first, false));
            // A refused duplicate returns false and leaves the first one stored; with replacing,
            // it takes the first one's place and returns true.
            Assert.False(project.AddResourceToStorage(second, false));
            Assert.Equal(new[] { first }, project.storage);
            Assert.True(project.AddResourceToStorage(second, true));
            Assert.Equal(new[] { second }, project.storage);
        }

        [Fact]
        public void StorageTakesTheOrderOfTheWeightsThenKeepsItsOwn()
        {
            var a = new ResourceBase { name = "a" };
            var b = new ResourceBase { name = "b" };
            var c = new ResourceBase { name = "c" };
            var d = new ResourceBase { name = "d" };
            var project = new GMProject
            {
                resources = new List<ResourceWeight> { new ResourceWeight(c, 0), new ResourceWeight(a, 0) },
                storage = new List<ResourceBase> { a, b, c, d },
            };
            // Both weights start at 0. Renumbering makes c 0 and a 1, so sorting gives c, a, then
            // b and d, which no weight names, in their old order.
            project.CopyOrderToInnerSortOrder();
            project.PostDeserialise(project);

            Assert.Equal(new[] { 0, 1 }, project.resources.ConvertAll(weight => weight.order));
            Assert.Equal(new[] { c, a, b, d }, project.storage);
        }
    }
}
