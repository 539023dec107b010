using System;
using System.Collections.Generic;
using GMSCLibrary;
using SolbeTec.Resources;
using SolbeTec.Resources.FastSerialisation;

namespace SerialisationCompiledCode
{
    /// <summary>
    /// One parsed YY file: its declared resources, plus every link that still has to be resolved
    /// after the whole set has loaded.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{DebugBrowserSummary,nq}")]
    public class YYFileUnit
    {
        /// <summary>
        /// This is the relative path used as the loader key and as the target of symbolic links.
        /// </summary>
        public readonly string ResourcePathToThisFile; // For now, not the root folder e.g. "global.yy"
       
        /// <summary>
        /// Both key information and a log of the decoding work done:
        /// The first element of the list serves as the root resource to be returned, but also, a record is
        /// taken of what resources are declared inside this file. 
        /// </summary>
        public List<ResourceBase> ResourceBaseDeclarations;
            
        /// <summary>
        /// Each tuple holds the link, the setter that receives the resolved target, and the object
        /// being set.
        /// </summary>
        public List<(FolderSymbolicLink, Action<object>, object)> FolderMemberships;
        public List<(AudioGroupsSymbolicLink, Action<object>, object)> AudioGroupMemberships;
        public List<(TextureGroupsSymbolicLink, Action<object>, object)> TextureGroupMemberships;

        /// <summary>
        /// The Action is the function that sets the link at link resolution time.
        /// </summary>
        public List<(ResourceSymbolicLink, Action<object>, object)> OutwardLinksToResources;
        public List<ListInformation> OutwardLinksToListsOfResources;
            
        /// <summary>
        /// Each pair is a parent and its child, both resources found while nesting within this
        /// file.
        /// </summary>
        public List<(ResourceBase, ResourceBase)> ParentSettingNeeded;

        public YYFileUnit(string path)
        {
            ResourcePathToThisFile = path;

            // Main content of the file.
            ResourceBaseDeclarations = new List<ResourceBase>();
            
            FolderMemberships = new List<(FolderSymbolicLink, Action<object>, object)>();
            AudioGroupMemberships = new List<(AudioGroupsSymbolicLink, Action<object>, object)>();
            TextureGroupMemberships = new List<(TextureGroupsSymbolicLink, Action<object>, object)>();

            OutwardLinksToResources = new List<(ResourceSymbolicLink, Action<object>, object)>();
            OutwardLinksToListsOfResources = new List<ListInformation>();
            
            ParentSettingNeeded = new List<(ResourceBase, ResourceBase)>();
        }

        /// <summary>
        /// The root resource in a YY file is the last object in the list of declared resources; that's 
        /// how the JSON is arranged, see any YY file.
        /// </summary>
        public ResourceBase RootResource
        {
            get {
                // This throws if nothing was declared; a file with no resources cannot provide a
                // root.
                return ResourceBaseDeclarations[ResourceBaseDeclarations.Count-1];
            }
        }

        /// <summary>
        /// Only resource and resource-list links are reported; folder and group links are resolved
        /// through the project and do not cause files to load.
        /// </summary>
        public static void ForEachReferencedFilePath(YYFileUnit yyFileUnit,
            Action<string> action)
        {
            foreach (var resourceSymbolicLinkTriple in yyFileUnit.OutwardLinksToResources)
            {
                var outwardResourceSymbolicLink = resourceSymbolicLinkTriple.Item1;
                action(outwardResourceSymbolicLink.path);
            }

            foreach (var listInformation in yyFileUnit.OutwardLinksToListsOfResources)
            {
                foreach (var outwardResourceSymbolicLink in listInformation.ResourceLinks)
                {
                    action(outwardResourceSymbolicLink.path);
                }
            }
        }

        public object FindByName(string name)
        {
            // FindLast is used so that when names repeat, the latest declaration wins; for example
            // the root resource wins over a nested resource with the same name.
            return ResourceBaseDeclarations.FindLast(res => res.name == name);
        }
            
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.RootHidden)]
        private string DebugBrowserSummary
        {
            get
            {
                return $"{ResourcePathToThisFile}" +
                       $"     {describe("resources declared", ResourceBaseDeclarations)}" +
                       $"{describe("folders", FolderMemberships)}" +
                       $"{describe("audio", AudioGroupMemberships)}" +
                       $"{describe("textures", TextureGroupMemberships)}" +
                       $"{describe("outward resource links", OutwardLinksToResources)}" +
                       $"{describe("outward resource lists", OutwardLinksToListsOfResources)}" +
                       $"{describe("parent setting", ParentSettingNeeded)}";
            }
        }

        private string describe<T>(string categoryName, List<T> lst)
        {
            int amount = lst.Count;
            if (amount > 0)
            {
                // Only non-empty categories are shown, for example "(folders x 2)  ".
                return $"({categoryName} x {amount})  ";
            }

            return "";
        }
    }
    
    /// <summary>
    /// Deferred link for a list of resources; ListLinker resolves ResourceLinks and passes the new
    /// list to ListSetterFunction.
    /// </summary>
    public struct ListInformation
    {
        public List<ResourceSymbolicLink> ResourceLinks;
        public Action<object> ListSetterFunction;
        public Action<ConcurrentFileSetLoader<YYFileUnit, string>> ListLinker;
    }
}
