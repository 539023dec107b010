/*
 * Reads a resource weight whose id is a symbolic link. GetTranslation returns a weight immediately
 * and defers filling its id until the linked resource is resolved through SetLater.
 */
using GMSCLibrary;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using SolbeTec.Resources;
using SolbeTec.Resources.FastSerialisation;

namespace SolbeTec.Resources.FastSerialisation
{ 
    [DataContract]
    [GMSCTypeTranslator]
    public class ResourceWeightTypeTranslator
    {
        [DataMember()]
        public ResourceSymbolicLink id;

        /// <summary>
        /// Not marked as a data member, so it plays no part in the contract, and GetTranslation
        /// does not read it.
        /// </summary>
        public int order;

        public ResourceWeightTypeTranslator() { }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ResourceWeight GetTranslation(GMSCUserDeserialisationContext userContext)
        {
            // The id starts null and the order is always 0 here; only the callback below later
            // sets the id.
            ResourceWeight incompleteWeight = new ResourceWeight(null, 0);
            // The lambda captures the weight object, so the resource resolved later is written
            // into the same instance that this method returns.
            SerialisationCompiledCode.SerialisationClient.SetLater<ResourceBase>(id, null, (object resource) => incompleteWeight.id = (ResourceBase)resource, userContext);
            return incompleteWeight;
        }
    }
}
