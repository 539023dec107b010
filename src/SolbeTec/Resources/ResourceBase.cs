using System.Collections.Generic;

namespace SolbeTec.Resources
{
    /// <summary>
    /// A named resource of a project, found at a path; it knows its parent and the resources it
    /// holds.
    /// </summary>
    public class ResourceBase
    {
        public string name;
        public string path;
        public ResourceBase parent;

        /// <summary>
        /// The members and children of this resource.
        /// </summary>
        public List<ResourceBase> references = new List<ResourceBase>();

        /// <summary>
        /// Type, name and path, for messages.
        /// </summary>
        public string DebugBrowserSummary => $"{GetType().Name} '{name}' ({path})";

        public void FastSerialiserSetParent(ResourceBase parent)
        {
            this.parent = parent;
            parent.references.Add(this);
        }
    }
}
