/*
 * Turns resources into symbolic links made of a path and a name. The two list overloads build a
 * new list sized to the input with one ResourceSymbolicLink per resource, in input order, using
 * that type's constructor. The single-resource overloads copy path and name straight into the out
 * link, one overload for each link type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolbeTec.Resources;
using SolbeTec.Resources.FastSerialisation;

namespace SerialisationCompiledCode
{
    public static class ExtensionsForWriter
    {
        public static void GetSymbolicLink<T>(List<T> resources, out List<ResourceSymbolicLink> result) where T : ResourceBase
        {
            // Presizing to the resource count avoids regrowth, since exactly one link is added per
            // resource.
            List<ResourceSymbolicLink> links = new List<ResourceSymbolicLink>(resources.Count);
            foreach (T resource in resources)
            {
                links.Add(new ResourceSymbolicLink(resource));
            }
            result = links;
        }

        /// <summary>
        /// Same as the List overload but reading from a ResourceList; an empty input gives an empty
        /// list.
        /// </summary>
        public static void GetSymbolicLink<T>(ResourceList<T> resources, out List<ResourceSymbolicLink> result) where T : ResourceBase
        {
            List<ResourceSymbolicLink> links = new List<ResourceSymbolicLink>(resources.Count);
            foreach (T resource in resources)
            {
                links.Add(new ResourceSymbolicLink(resource));
            }
            result = links;
        }

        public static void GetSymbolicLink(ResourceBase resourceBase, out ResourceSymbolicLink result)
        {
            // Assigning fields of an out parameter before any constructor call compiles because
            // these link types are structs.
            result.path = resourceBase.path;
            result.name = resourceBase.name;
        }

        public static void GetSymbolicLink(ResourceBase resourceBase, out FolderSymbolicLink result)
        {
            result.path = resourceBase.path;
            result.name = resourceBase.name;
        }

        public static void GetSymbolicLink(ResourceBase resourceBase, out TextureGroupsSymbolicLink result)
        {
            result.path = resourceBase.path;
            result.name = resourceBase.name;
        }

        public static void GetSymbolicLink(ResourceBase resourceBase, out AudioGroupsSymbolicLink result)
        {
            result.path = resourceBase.path;
            result.name = resourceBase.name;
        }
    }
}
