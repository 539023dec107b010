/*
 * Unit tests for type translators, which turn their field values into domain objects. Value
 * translators must round-trip, and unset or malformed input must throw. Translators that hold a
 * reference must record one outward link on the file unit, whose setter fills the reference later.
 * The reference tests build their context from a YYFileUnit through
 * SetLaterAndNotifyCreatedTests.Context.
 */
using System;
using SolbeTec.Resources;
using SolbeTec.Resources.FastSerialisation;

namespace SerialisationCompiledCode.Tests
{
    public class TypeTranslatorTests
    {
        [Fact]
        public void PathPointTakesItsArgumentsInConstructorOrder()
        {
            // The initializer sets speed first, yet each value must land in its own field, so the
            // order of assignment does not matter.
            PathPoint point = new PathPointTypeTranslator { speed = 3f, x = 1f, y = 2f }.GetTranslation();
            Assert.Equal((1f, 2f, 3f), (point.x, point.y, point.speed));
            // A translator built from a point must translate back to an equal point.
            Assert.Equal(point, new PathPointTypeTranslator(point).GetTranslation());
        }

        [Fact]
        public void GuidRoundTripsAndAnUnsetGuidThrows()
        {
            Guid guid = Guid.NewGuid();
            Assert.Equal(guid, new SystemGuidTypeTranslator(guid).GetTranslation());
            // A translator built without an argument has no GUID set, and translating it must
            // throw ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => new SystemGuidTypeTranslator().GetTranslation());
        }

        [Fact]
        public void SerialiseVersionParsesMajorAndMinor()
        {
            SerialiseVersion version = new SerialiseVersionTypeTranslator { version = "1.2" }.GetTranslation();
            Assert.Equal((1, 2), (version.major, version.minor));
            // With no version string, the translation must equal a default SerialiseVersion.
            Assert.Equal(new SerialiseVersion(), new SerialiseVersionTypeTranslator().GetTranslation());
            Assert.Equal(version, SerialisationClient.ParseSerialiseVersion("1.2"));
            // "1" has no minor part and "1.x" has a non-numeric minor part, so both must fail with
            // FormatException.
            Assert.Throws<FormatException>(() => SerialiseVersion.Parse("1"));
            Assert.Throws<FormatException>(() => SerialiseVersion.Parse("1.x"));
        }

        [Fact]
        public void IdReferenceRecordsItsLinkAndTheSetterResolvesIt()
        {
            var fileUnit = new YYFileUnit("rooms/r.yy");
            IdReference reference = new IdReferenceTypeTranslator { name = "o", path = "objects/o.yy" }
                .GetTranslation(SetLaterAndNotifyCreatedTests.Context(fileUnit));

            // Translation must add exactly one outward link; the third element of the tuple is not
            // checked here.
            var (link, setter, _) = Assert.Single(fileUnit.OutwardLinksToResources);
            Assert.Equal(("o", "objects/o.yy"), (link.name, link.path));
            var target = new ResourceBase();
            // Calling the recorded setter is what fills the resource, and the test checks for the
            // same instance, not an equal one.
            setter(target);
            Assert.Same(target, reference.resource);
        }

        [Fact]
        public void ResourceWeightIsReturnedBeforeItsIdIsLinked()
        {
            var fileUnit = new YYFileUnit("p.yyp");
            var id = new ResourceSymbolicLink { name = "s", path = "sprites/s.yy" };
            ResourceWeight weight = new ResourceWeightTypeTranslator { id = id }
                .GetTranslation(SetLaterAndNotifyCreatedTests.Context(fileUnit));

            // The weight comes back with a null id, which is set only when a resource is passed to
            // the setter.
            Assert.Null(weight.id);
            var (link, setter, _) = Assert.Single(fileUnit.OutwardLinksToResources);
            Assert.Equal(id, link);
            var target = new ResourceBase();
            setter(target);
            Assert.Same(target, weight.id);
        }

        [Fact]
        public void ValueTranslatorsRoundTrip()
        {
            var range = new FontRange(32, 127);
            Assert.Equal(range, new FontRangeTypeTranslator(range).GetTranslation());
            // A very small component such as 1e-17 must also come back equal.
            var vector = new Vector3d(1.5, -2.25, 1e-17);
            Assert.Equal(vector, new Vector3dTypeTranslator(vector).GetTranslation());
            var matrix = new Matrix3d(new Vector3d(1, 2, 3), new Vector3d(4, 5, 6), new Vector3d(7, 8, 9));
            Assert.Equal(matrix, new Matrix3dTypeTranslator(matrix).GetTranslation());
        }
    }
}
