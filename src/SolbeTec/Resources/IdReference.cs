using System;

namespace SolbeTec.Resources
{
    /// <summary>
    /// A reference to a resource by name and path, resolved once every file has loaded.
    /// </summary>
    public class IdReference
    {
        public string loadedName;
        public string loadedPath;
        public ResourceBase resource;

        public static IdReference ConstructForFastSerialisation(string name, string path)
        {
            return new IdReference { loadedName = name, loadedPath = path };
        }

        public Action<object> GetFastSerialisationSetter()
        {
            return target => resource = (ResourceBase)target;
        }
    }
}
