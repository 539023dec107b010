/*
 * Holds the raw name and path of an IdReference for deserialisation. GetTranslation builds the
 * reference and registers a link to its target, together with a setter, on the file unit in the
 * user context, so the target resource can be resolved and assigned once it is available.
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
    public struct IdReferenceTypeTranslator
    {
        [DataMember]
        public string name;

        [DataMember]
        public string path;

        public IdReferenceTypeTranslator()
        {
            name = null;
            path = null;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public IdReference GetTranslation(GMSCUserDeserialisationContext userContext)
        {
            // The cast throws if the context object is not a YYFileUnit.
            var fileUnit = (SerialisationCompiledCode.YYFileUnit)userContext.UserContextObject;
            IdReference reference = IdReference.ConstructForFastSerialisation(this.name, this.path);

            // The link uses the names the reference reports as loaded, not this struct's fields
            // directly.
            ResourceSymbolicLink link = new ResourceSymbolicLink { name = reference.loadedName, path = reference.loadedPath };
            var setter = reference.GetFastSerialisationSetter();
            // The reference is returned before the setter has run, so its target stays unset until
            // the file unit's links are processed.
            fileUnit.OutwardLinksToResources.Add((link, setter, null));

            return reference;
        }
    }
}
