/*
 * Carries a version as text and turns it into a SerialiseVersion by parsing. A default instance
 * holds the empty string, so parsing it relies on how SerialiseVersion.Parse handles empty input.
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
    [GMSCStepThrough()]
    public struct SerialiseVersionTypeTranslator
    {
        [DataMember]
        public string version;

        public SerialiseVersionTypeTranslator()
        {
            version = string.Empty;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public SerialiseVersion GetTranslation() => SerialiseVersion.Parse(version);
    }
}
