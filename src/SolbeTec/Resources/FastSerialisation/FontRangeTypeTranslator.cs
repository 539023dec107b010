/*
 * Data-contract struct with integer lower and upper bounds that stands in for a FontRange during
 * serialisation. The constructor copies both bounds from a FontRange, and GetTranslation builds a
 * new FontRange from them, so a round trip keeps both values.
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
    public struct FontRangeTypeTranslator
    {
        [DataMember]
        public int lower;

        [DataMember]
        public int upper;

        public FontRangeTypeTranslator()
        {
            // A default instance translates to the range 0 to 0.
            lower = 0;
            upper = 0;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public FontRangeTypeTranslator(FontRange fontRange)
        {
            this.lower = fontRange.lower;
            this.upper = fontRange.upper;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public FontRange GetTranslation() => new FontRange(lower, upper);
    }
}
