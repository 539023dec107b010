/*
 * Stands in for a PathPoint with float speed, x and y. The source constructor copies each field by
 * name, and GetTranslation passes them back as x, y, speed, the argument order of the PathPoint
 * constructor.
 */
using GMSCLibrary;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using SolbeTec.Resources;
using SolbeTec.Resources.FastSerialisation;

namespace SolbeTec.Resources.FastSerialisation
{
    [DataContract]
    [GMSCTypeTranslatorAttribute()]
    public struct PathPointTypeTranslator
    {
        [DataMember]
        public float speed;

        [DataMember]
        public float x;

        [DataMember]
        public float y;

        public PathPointTypeTranslator()
        {
            speed = 0f;
            x = 0f;
            y = 0f;
        }

        public PathPointTypeTranslator(PathPoint source)
        {
            this.speed = source.speed;
            this.x = source.x;
            this.y = source.y;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public PathPoint GetTranslation() => new PathPoint(x, y, speed);
    }
}
