/*
 * Stands in for a Vector3d with double x, y and z data members. The source constructor copies X, Y
 * and Z into the lowercase fields, and GetTranslation rebuilds the vector in the same x, y, z
 * order, so a round trip keeps all three components.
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
    public struct Vector3dTypeTranslator
    {
        [DataMember]
        public double x;

        [DataMember]
        public double y;

        [DataMember]
        public double z;

        public Vector3dTypeTranslator()
        {
            // A default instance translates to the zero vector.
            x = 0d;
            y = 0d;
            z = 0d;
        }

        public Vector3dTypeTranslator(Vector3d source)
        {
            x = source.X;
            y = source.Y;
            z = source.Z;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Vector3d GetTranslation() => new Vector3d(x, y, z);
    }
}
