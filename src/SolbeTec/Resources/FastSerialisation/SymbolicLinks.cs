namespace SolbeTec.Resources.FastSerialisation
{
    /// <summary>
    /// A link to a resource by its name and the path of the file that declares it.
    /// </summary>
    public struct ResourceSymbolicLink
    {
        public string name;
        public string path;

        public ResourceSymbolicLink(ResourceBase resource)
        {
            name = resource.name;
            path = resource.path;
        }

        public string UIString => path;
    }

    /// <summary>
    /// A link to a folder by its path.
    /// </summary>
    public struct FolderSymbolicLink
    {
        public string name;
        public string path;
    }

    /// <summary>
    /// A link to a texture group by its path.
    /// </summary>
    public struct TextureGroupsSymbolicLink
    {
        public string name;
        public string path;
    }

    /// <summary>
    /// A link to an audio group by its path.
    /// </summary>
    public struct AudioGroupsSymbolicLink
    {
        public string name;
        public string path;
    }
}
