using System.Collections.Generic;
using System.Linq;

namespace SolbeTec.Resources
{
    /// <summary>
    /// The root resource of a project: its folders, groups, the weights that order its resources,
    /// and the storage of those resources.
    /// </summary>
    public class GMProject : ResourceBase
    {
        public ResourceList<ResourceBase> Folders = new ResourceList<ResourceBase>();
        public ResourceList<ResourceBase> AudioGroups = new ResourceList<ResourceBase>();
        public ResourceList<ResourceBase> TextureGroups = new ResourceList<ResourceBase>();
        public List<ResourceWeight> resources = new List<ResourceWeight>();
        public List<ResourceBase> storage = new List<ResourceBase>();

        /// <summary>
        /// Set once the project's links are patched.
        /// </summary>
        public bool PatchingDone { get; private set; }

        /// <summary>
        /// A resource whose name is already stored is refused, unless replaceExisting, which puts
        /// it in place of the stored one.
        /// </summary>
        public bool AddResourceToStorage(ResourceBase resource, bool replaceExisting)
        {
            int existing = storage.FindIndex(res => res.name == resource.name);
            if (existing < 0)
            {
                storage.Add(resource);
                return true;
            }
            if (replaceExisting)
            {
                storage[existing] = resource;
            }
            return replaceExisting;
        }

        public void CopyOrderToInnerSortOrder()
        {
            for (int i = 0; i < resources.Count; ++i)
            {
                resources[i].order = i;
            }
        }

        /// <summary>
        /// Puts the storage in the order of the weights; resources that no weight names follow,
        /// keeping the order they had.
        /// </summary>
        public void PostDeserialise(GMProject project)
        {
            storage = storage.OrderBy(res => project.resources.Find(weight => weight.id == res)?.order ?? int.MaxValue).ToList();
        }

        public void SetPatchingDone()
        {
            PatchingDone = true;
        }
    }
}
