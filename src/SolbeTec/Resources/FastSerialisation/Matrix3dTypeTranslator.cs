/*
 * Stands in for a Matrix3d as three Vector3d rows marked as data members. The source constructor
 * copies the rows, and GetTranslation rebuilds a matrix from them in the same order, Row0, Row1,
 * Row2.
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
    public struct Matrix3dTypeTranslator
    {
        [DataMember]
        public Vector3d Row0;

        [DataMember]
        public Vector3d Row1;

        [DataMember]
        public Vector3d Row2;

        public Matrix3dTypeTranslator()
        {
            // A default instance translates to a matrix whose three rows are default vectors,
            // which is all zeros if Vector3d is a plain struct of doubles.
            Row0 = default(Vector3d);
            Row1 = default(Vector3d);
            Row2 = default(Vector3d);
        }

        public Matrix3dTypeTranslator(Matrix3d source)
        {
            Row0 = source.Row0;
            Row1 = source.Row1;
            Row2 = source.Row2;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Matrix3d GetTranslation() => new Matrix3d(Row0, Row1, Row2);
    }
}
