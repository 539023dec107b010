using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using GMSCJsonLibrary;
using GMSCLibrary;
using SolbeTec.Resources;
using SolbeTec.Resources.FastSerialisation;

namespace SerialisationCompiledCode
{
    /// <summary>
    /// Loads a project file set in parallel and defers all cross-file linking to a separate job,
    /// because a link can only be resolved once every file it may point at has been parsed.
    /// </summary>
    public static class SerialisationClient
    {
        public delegate ResourceBase ParseResourceBaseFileDelegate(byte[] fileImage, GMSCUserDeserialisationContext context);

        /// <summary>
        /// Returns the root project plus the post-load job; the project is not usable until the
        /// caller runs that job, which must happen after loading has finished.
        /// </summary>
        public static (GMProject, Action) LoadProject(string path, int workerConcurrency, ParseResourceBaseFileDelegate parseResource)
        {
            var osRootPath = FileIO.FolderName(path);
            var relativePathToProjectFile = FileIO.GetFileName(path);

            // Starting from the project file, the loader follows every path reported by
            // YYFileUnit.ForEachReferencedFilePath, so only files reachable through resource links
            // are loaded.
            ConcurrentFileSetLoader<YYFileUnit,string> fileSet = ConcurrentFileSetLoader<YYFileUnit, string>.Load(
                relativePathToProjectFile,
                workerConcurrency,
                async filePath => await LoadYYFile(osRootPath, filePath, parseResource),
                YYFileUnit.ForEachReferencedFilePath,
                filePath => ToOsFilePath(osRootPath, filePath)
            );
            // The initial file is the project file, so its root resource is expected to be the
            // GMProject; if it is not, the "as" cast yields null and the post-load job fails.
            GMProject project = fileSet.InitialFile.RootResource as GMProject;
            Action postLoadJob = () =>
            {
                try
                {
                    // The flag is set only for the length of the linking steps and is reset in the
                    // finally block even when a step throws.
                    ProjectInfo.UsingGMSCSerialiser = true;
                    // Group and folder links are resolved by searching lists that the project
                    // already holds, so they do not rely on other files being linked first.
                    LinkAllAudioGroupsSymbolicLinks(fileSet);
                    LinkAllTextureGroupsSymbolicLinks(fileSet);
                    LinkAllFolderSymbolicLinks(fileSet);
                    // Resource links run before storage registration and parent setting, so those
                    // later steps see fully linked resources.
                    LinkAllOutwardLinksToResources(fileSet);
                    // Storage registration skips the project file itself; every other file
                    // contributes exactly its root resource.
                    AddAllResourcesToStorage(fileSet);
                    // Conflicting parents raise an exception here, after linking and storage
                    // registration have already changed the project.
                    SetParentsAndReferencesContainer(fileSet);
                    project.CopyOrderToInnerSortOrder();
                    project.PostDeserialise(project);
                    project.SetPatchingDone();
                }
                finally
                {
                    ProjectInfo.UsingGMSCSerialiser = false;
                }
            };
            return (project, postLoadJob);
        }

        /// <summary>
        /// Forward slashes in the relative path become the platform separator, for example
        /// "sprites/spr_a.yy" turns into "sprites\spr_a.yy" on Windows.
        /// </summary>
        private static string ToOsFilePath(string rootFilesystemPath, string relPathToResource)
        {
            // Convert to the OS type of slash; the OS may or may not handle a mixed-typed path such as 
            // "C:\folder1/folder2/file.yy" but it will error if expecting one type of slash when another is used.
            var relPathToResourceOsType = relPathToResource.Replace('/', Path.DirectorySeparatorChar);
            return FileIO.PathCombine(rootFilesystemPath, relPathToResourceOsType);
        }

        /// <summary>
        /// This function is named to mimic the similar one for the Fast Serialiser, <see cref="FastSerialisationClient.LoadResourceFile"/>.
        /// The template function <see cref="FastSerialisation.FastSerialisationClient.LoadResourceBaseFile"/> passes
        /// its delegate of this name. 
        /// </summary>
        public static object LoadResourceFile(string _path, ParseResourceBaseFileDelegate parseResource)
        {
            // This is a single-file load with no file set; links and declarations collected in the
            // context are never resolved.
            var fileImage = FileIO.ReadDataFile(_path);
            // An empty path is used because this unit is never registered with or looked up
            // through a file set.
            var fileUnit = new YYFileUnit("");
            var userContext = new GMSCUserDeserialisationContext {UserContextObject = fileUnit};
            return parseResource(fileImage, userContext);
        }
        
        /// <summary>
        /// Runs on loader workers concurrently; each file gets its own YYFileUnit so the parse
        /// callbacks never share lists.
        /// </summary>
        private static async Task<YYFileUnit> LoadYYFile(string rootFilesystemPath, string relPathToResource,
            ParseResourceBaseFileDelegate parseResource)
        {
            var osPath = ToOsFilePath(rootFilesystemPath, relPathToResource);
            try
            {
                var fileImage = FileIO.ReadDataFile(osPath);
                var fileUnit = new YYFileUnit(relPathToResource);
                var userContext = new GMSCUserDeserialisationContext {UserContextObject = fileUnit};
                // NOTE: The parse function will set auto-pilot fields such as RootResource.
                parseResource(fileImage, userContext);
                return fileUnit;
            }
            catch (GMSCJsonReaderException e)
            {
                // Add path to exception message.
                var delimiterSpace = e.Message.StartsWith("(") ? "" : ": ";
                // Only JSON reader errors are wrapped with the OS path; other exceptions propagate
                // unchanged.
                throw new FastSerialisationException($"{osPath}{delimiterSpace}{e.Message}", e);
            }
        }

        /// <summary>
        /// Each SetLater overload only records the link with its setter; nothing is assigned until
        /// the post-load job runs. The overload chosen depends on the link type.
        /// </summary>
        public static void SetLater<TTarget>(ResourceSymbolicLink symbolicLinkData, object objectBeingSet,
            Action<object> setterFunction, GMSCUserDeserialisationContext userContext)
        {
            var fileUnit = (YYFileUnit) userContext.UserContextObject;
            fileUnit.OutwardLinksToResources.Add((symbolicLinkData, setterFunction, objectBeingSet));
        }

        public static void SetLater<TTarget>(FolderSymbolicLink symbolicLinkData, object objectBeingSet,
            Action<object> setterFunction, GMSCUserDeserialisationContext userContext)
        {
            var fileUnit = (YYFileUnit) userContext.UserContextObject;
            fileUnit.FolderMemberships.Add((symbolicLinkData, setterFunction, objectBeingSet));
        }

        public static void SetLater<TTarget>(AudioGroupsSymbolicLink symbolicLinkData, object objectBeingSet,
            Action<object> setterFunction, GMSCUserDeserialisationContext userContext)
        {
            var fileUnit = (YYFileUnit) userContext.UserContextObject;
            fileUnit.AudioGroupMemberships.Add((symbolicLinkData, setterFunction, objectBeingSet));
        }

        public static void SetLater<TTarget>(TextureGroupsSymbolicLink symbolicLinkData, object objectBeingSet,
            Action<object> setterFunction, GMSCUserDeserialisationContext userContext)
        {
            var fileUnit = (YYFileUnit) userContext.UserContextObject;
            fileUnit.TextureGroupMemberships.Add((symbolicLinkData, setterFunction, objectBeingSet));
        }

        /// <summary>
        /// An empty link list is not recorded, so the target keeps whatever the parser already set.
        /// </summary>
        public static void SetLater<TListType, TItemType>(List<ResourceSymbolicLink> listOfSymbolicLinks,
            object objectBeingSet, Action<object> listSetterFunction, GMSCUserDeserialisationContext userContext) where TListType : IList<TItemType>, new()
        {
            if (listOfSymbolicLinks.Count <= 0)
            {
                // The list setter function has already been executed (it would anyway consist of setting the 
                // target list to empty).
                return;
            }
            var fileUnit = (YYFileUnit) userContext.UserContextObject;
            fileUnit.OutwardLinksToListsOfResources.Add(new ListInformation()
            {
                ResourceLinks = listOfSymbolicLinks,
                ListSetterFunction = listSetterFunction,
                // NOTE:
                // defines the linking content code per each list of resources.
                ListLinker = fileSet =>
                {
                    // A fresh list is built when linking runs and then handed to the setter, so
                    // the target never sees a partly filled list.
                    var resultListToPopulate = new TListType();
                    ResolveResourceListOfLinks<TListType, TItemType>(fileSet, listOfSymbolicLinks, resultListToPopulate);
                    listSetterFunction(resultListToPopulate);
                }
            });
        }

        /// <summary>
        /// Flags that a resource object instance was created.
        /// This means entering a context where dependency ordering is required.
        /// </summary>
        /// <param name="resourceInstance">The resource being created.</param>
        /// <param name="userContext">User context (which auto-pilot context object(s)).</param>
        /// <param name="parentageStack">All ancestors in the json nesting.</param>
        public static void NotifyCreated(ResourceBase resourceInstance,
            GMSCUserDeserialisationContext userContext, List<object> parentageStack)
        {
            var fileUnit = (YYFileUnit) userContext.UserContextObject;
            
            // When creating a nested resource object instance, the parent maintains a complementing child
            // instance hence indirectly forming a graph of all resources inside the project.
            // So need to take note of the dependency to later set the parent from outside the parent's create
            // scope.
            var stackDepth = parentageStack.Count;
            if (stackDepth > 0)
            {
                var parent = parentageStack[stackDepth-1] as ResourceBase;
                var child = resourceInstance;
                // The pair is recorded only when both the parent and the child are ResourceBase,
                // so non-resource ancestors such as plain containers are skipped.
                if (parent != null && child != null)
                {
                    fileUnit.ParentSettingNeeded.Add((parent, child));
                }
            }
            
            // Note: At this point, the resource may not be fully instantiated (that is, current context may 
            //       be within the process of creating the resource object);
            fileUnit.ResourceBaseDeclarations.Add(resourceInstance);
        }

        /// <summary>
        /// TileMap overload: only runs its post-creation hook; it is neither recorded as a
        /// declaration nor given a parent.
        /// </summary>
        public static void NotifyCreated(TileMap tileMap,
            GMSCUserDeserialisationContext userContext, List<object> parentageStack)
        {
            tileMap.AfterCreationByGMSCSerialiser();
        }

        public static SerialiseVersion ParseSerialiseVersion(string s)
        {
            return SerialiseVersion.Parse(s);
        }

        private static void SetParentsAndReferencesContainer(
            ConcurrentFileSetLoader<YYFileUnit, string> manager)
        {
            manager.ForEachLoadedFile((path, fileToProcess) =>
            {
                foreach (var settingNeeded in fileToProcess.ParentSettingNeeded)
                {
                    var parent = settingNeeded.Item1;
                    var child = settingNeeded.Item2;
                    // The same pair can be recorded more than once, so a repeat with the identical
                    // parent is allowed; any other existing parent is contradictory.
                    if (child.parent == null)
                    {
                        child.FastSerialiserSetParent(parent);
                    }
                    else if (child.parent != parent)
                    {
                        throw new FastSerialisationShouldNeverHappenException(
                            $"Contradictory setting of parent on {child.DebugBrowserSummary}");
                    }
                }
            });
        }

        // Symbolic links to members of storage e.g. textures, sprites, code are kept. Maintain order too.
        private static void AddAllResourcesToStorage(ConcurrentFileSetLoader<YYFileUnit, string> fileSet)
        {
            YYFileUnit projectFile = fileSet.InitialFile;
            var project = fileSet.InitialFile.RootResource as GMProject;
            fileSet.ForEachLoadedFile((path, fileToProcess) =>
            {
                if (fileToProcess != projectFile)
                {
                    ResourceBase res = fileToProcess.RootResource;
                    // A false result from AddResourceToStorage, for example on a duplicate, is
                    // turned into an exception rather than ignored.
                    if (!project.AddResourceToStorage(res, false))
                    {
                        throw new FastSerialisationShouldNeverHappenException(
                            $"Failed to add resource to storage: path={res.path} name={res.name}");
                    }
                }
            });
        }

        /// <summary>
        /// The main Fast Serialisation library provides general link-resolution with its class
        /// <see cref="SolbeTec.Resources.FastSerialisation.LoadRunState"/> which is a FSER-/FDSER-only 
        /// solution.
        /// The BSON and GM-flavoured-JSON variants need link resolution as well so a separate implementation here
        /// plus <see cref="LinkAllTextureGroupsSymbolicLinks"/> with some differences in the process at times.
        /// </summary>
        private static void LinkAllAudioGroupsSymbolicLinks(ConcurrentFileSetLoader<YYFileUnit, string> fileSet)
        {
            var project = fileSet.InitialFile.RootResource as GMProject;
            fileSet.ForEachLoadedFile((path, fileToProcess) =>
            {
                foreach (var groupLinkSetter in fileToProcess.AudioGroupMemberships)
                {
                    var symLink = groupLinkSetter.Item1;
                    var setterOfThese = groupLinkSetter.Item2;

                    // Not tampering or depending on object order by design; see the file ConcurrentFileSetLoader.cs.
                    string thisPath = symLink.path;
                    // Audio groups are matched by path among those the project already holds; a
                    // missing group aborts loading.
                    var targetGroup = project.AudioGroups.Find(f => f.path == thisPath);
                    if (targetGroup != null)
                    {
                        setterOfThese(targetGroup);
                    }
                    else
                    {
                        throw new FastSerialisationException(
                            $"LINK: Cannot find audio group of path '{thisPath}'.");
                    }
                }                
            });
        }
        
        private static void LinkAllTextureGroupsSymbolicLinks(ConcurrentFileSetLoader<YYFileUnit, string> fileSet)
        {
            var project = fileSet.InitialFile.RootResource as GMProject;
            fileSet.ForEachLoadedFile((path, fileToProcess) =>
            {
                foreach (var groupLinkSetter in fileToProcess.TextureGroupMemberships)
                {
                    var symLink = groupLinkSetter.Item1;
                    var setterOfThese = groupLinkSetter.Item2;

                    // Not tampering or depending on object order by design; see the file ConcurrentFileSetLoader.cs.
                    string thisPath = symLink.path;
                    // Texture groups are matched the same way as audio groups, against the
                    // project's own list.
                    var targetGroup = project.TextureGroups.Find(f => f.path == thisPath);
                    if (targetGroup != null)
                    {
                        setterOfThese(targetGroup);
                    }
                    else
                    {
                        throw new FastSerialisationException(
                            $"LINK: Cannot find texture group of path '{thisPath}'.");
                    }
                }                
            });
        }
        
        /// <summary>
        /// The main Fast Serialisation library provides general link-resolution with its class
        /// <see cref="SolbeTec.Resources.FastSerialisation.LoadRunState"/> which is a FSER-/FDSER-only 
        /// solution.
        /// The BSON and GM-flavoured-JSON variants need link resolution as well so a separate implementation here.
        /// </summary>
        private static void LinkAllFolderSymbolicLinks(ConcurrentFileSetLoader<YYFileUnit, string> fileSet)
        {
            var project = fileSet.InitialFile.RootResource as GMProject;
            fileSet.ForEachLoadedFile((path, fileToProcess) =>
            {
                foreach (var foldersLinkSetter in fileToProcess.FolderMemberships)
                {
                    var symLink = foldersLinkSetter.Item1;
                    var setter = foldersLinkSetter.Item2;
                    object setThis = foldersLinkSetter.Item3;

                    // Not tampering or depending on object order by design; see the file ConcurrentFileSetLoader.cs.
                    string targetPath = symLink.path;
                    // A link to the project's own path targets the project itself, because the
                    // project is not in its Folders list.
                    ResourceBase target = targetPath == project.path ? project : project.Folders.Find(f => f.path == targetPath);
                    if (target != null)
                    {
                        setter(target);
                        // The folder also records the member in its references; this assumes every
                        // folder member is a ResourceBase, otherwise the cast throws.
                        target.references.Add((ResourceBase) setThis);
                    }
                    else
                    {
                        throw new FastSerialisationException(
                            $"LINK: Cannot find folder of path '{targetPath}'.");
                    }
                }                
            });
        }
        
        /// <summary>
        /// The main Fast Serialisation library provides general link-resolution with its class
        /// <see cref="SolbeTec.Resources.FastSerialisation.LoadRunState"/> which is a FSER-/FDSER-only 
        /// solution.
        /// The BSON and GM-flavoured-JSON variants need link resolution as well so a separate implementation here.
        /// </summary>
        private static void LinkAllOutwardLinksToResources(ConcurrentFileSetLoader<YYFileUnit, string> fileSet)
        {
            var project = fileSet.InitialFile.RootResource as GMProject;
            fileSet.ForEachLoadedFile((path, fileToProcess) =>
            {
                foreach (var resourceLinkSetter in fileToProcess.OutwardLinksToResources)
                {
                    var symLink = resourceLinkSetter.Item1;
                    var setter = resourceLinkSetter.Item2;
                        
                    // We cannot hook up the real structures at parse time because there may also be 
                    // references to specific elements of those structures. Those specific elements will
                    // not be hooked up yet. So at the end of full file-set loading we do this link 
                    // resolution to resource structures.
                    // Not tampering or depending on object order by design; see the file ConcurrentFileSetLoader.cs.
                    YYFileUnit fileUnitForTarget = fileSet.GetFileByRelativePath(symLink.path);
                    if (fileUnitForTarget != null)
                    {
                        var target = fileUnitForTarget.FindByName(symLink.name);
                        if (target != null)
                        {
                            setter(target);
                        }
                        else
                        {
                            throw new FastSerialisationException(
                                $"LINK: Name '{symLink.name}' not found in '{symLink.UIString}'.");
                        }
                    }
                    else
                    {
                        throw new FastSerialisationException(
                            $"LINK: Cannot resolve resource path '{symLink.UIString}'.");
                    }
                }

                foreach (var resourcesListInfo in fileToProcess.OutwardLinksToListsOfResources)
                {
                    // Each list linker builds and sets its own list using the generic item type
                    // captured in SetLater.
                    resourcesListInfo.ListLinker(fileSet);
                }
            });
        }
        
        private static void ResolveResourceListOfLinks<TListType, TItemType>(
            ConcurrentFileSetLoader<YYFileUnit, string> fileSet, 
            List<ResourceSymbolicLink> resourceLinks,
            TListType resultListToPopulate) where TListType : IList<TItemType>
        {
            foreach(var symLink in resourceLinks)
            {
                YYFileUnit fileUnitForTarget = fileSet.GetFileByRelativePath(symLink.path);
                if (fileUnitForTarget != null)
                {
                    var target = fileUnitForTarget.FindByName(symLink.name);
                    if (target != null)
                    {
                        // Every item must match the list's element type; one mismatch aborts the
                        // whole load.
                        if (target is TItemType casted)
                        {
                            resultListToPopulate.Add(casted);
                        }
                        else
                        {
                            throw new FastSerialisationException(
                                $"LINK: Resource '{symLink.name}' is inconsistent with the list type expected'.");
                        }
                    }
                    else
                    {
                        throw new FastSerialisationException(
                            $"LINK: Name '{symLink.name}' not found in '{symLink.UIString}'.");
                    }
                }
                else
                {
                    throw new FastSerialisationException(
                        $"LINK: Cannot resolve resource path '{symLink.UIString}'.");
                }
            }
        }
    }
}
