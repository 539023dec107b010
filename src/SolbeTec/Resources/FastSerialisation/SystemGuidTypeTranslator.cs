/*
 * Stores a Guid as text for serialisation and parses it back with Guid.Parse.
 */
using GMSCLibrary;
using System;
using System.Runtime.Serialization;

namespace SolbeTec.Resources.FastSerialisation
{
    [DataContract]
    [GMSCTypeTranslator()]
    [GMSCStepThrough()]
    public struct SystemGuidTypeTranslator
    {
        [DataMember()]
        public string Value { get; set; }

        public SystemGuidTypeTranslator()
        {
            Value = null;
        }

        public SystemGuidTypeTranslator(Guid source)
        {
            // Guid.ToString gives the hyphenated 36-character form, which Guid.Parse reads back.
            Value = source.ToString();
        }

        /// <summary>
        /// Throws for a null Value, as left by the parameterless constructor, and for text that is
        /// not a Guid.
        /// </summary>
        public Guid GetTranslation() => Guid.Parse(Value);
    }
}
