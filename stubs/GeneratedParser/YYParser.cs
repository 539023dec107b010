// Stand-in for the parser that the serialiser's compiler generates: it reads a YY file as JSON and
// reports what it finds through the calls that the generated code makes.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using GMSCJsonLibrary;
using GMSCLibrary;
using SerialisationCompiledCode;
using SolbeTec.Resources;
using SolbeTec.Resources.FastSerialisation;

namespace GeneratedParser
{
    /// <summary>
    /// A resource of any type but GMProject: its members other than name and path, by member name.
    /// A linked member holds its target once the post-load job has run.
    /// </summary>
    public class GenericResource : ResourceBase
    {
        public Dictionary<string, object> members = new Dictionary<string, object>();
    }

    public static class YYParser
    {
        /// <summary>
        /// Matches <see cref="SerialisationClient.ParseResourceBaseFileDelegate"/>.
        /// </summary>
        public static ResourceBase ParseResourceBaseFile(byte[] fileImage, GMSCUserDeserialisationContext context)
        {
            JsonElement root;
            try
            {
                using var document = JsonDocument.Parse(fileImage, new JsonDocumentOptions { AllowTrailingCommas = true });
                root = document.RootElement.Clone();
            }
            catch (JsonException e)
            {
                throw new GMSCJsonReaderException(e.Message);
            }
            var fileUnit = (YYFileUnit) context.UserContextObject;
            return ReadResource(root, fileUnit.ResourcePathToThisFile, context, new List<object>());
        }

        private static ResourceBase ReadResource(JsonElement json, string path, GMSCUserDeserialisationContext context,
            List<object> parentageStack)
        {
            ResourceBase resource = StringMember(json, "resourceType") == "GMProject" ? new GMProject() : new GenericResource();
            resource.name = StringMember(json, "name");
            resource.path = path;
            parentageStack.Add(resource);
            foreach (JsonProperty member in json.EnumerateObject())
            {
                ReadMember(resource, member.Name, member.Value, context, parentageStack);
            }
            parentageStack.RemoveAt(parentageStack.Count - 1);
            SerialisationClient.NotifyCreated(resource, context, parentageStack);
            return resource;
        }

        private static void ReadMember(ResourceBase resource, string key, JsonElement value,
            GMSCUserDeserialisationContext context, List<object> parentageStack)
        {
            if (resource is GMProject project)
            {
                switch (key)
                {
                    case "Folders":
                        project.Folders.AddRange(ReadNestedResources(value, context, parentageStack));
                        break;
                    case "AudioGroups":
                        project.AudioGroups.AddRange(ReadNestedResources(value, context, parentageStack));
                        break;
                    case "TextureGroups":
                        project.TextureGroups.AddRange(ReadNestedResources(value, context, parentageStack));
                        break;
                    case "resources":
                        foreach (JsonElement weight in value.EnumerateArray())
                        {
                            var translator = new ResourceWeightTypeTranslator { id = ReadLink(weight.GetProperty("id")) };
                            project.resources.Add(translator.GetTranslation(context));
                        }
                        break;
                }
                return;
            }
            var members = ((GenericResource) resource).members;
            if (IsLink(value))
            {
                ResourceSymbolicLink link = ReadLink(value);
                switch (key)
                {
                    case "parent":
                        var folderLink = new FolderSymbolicLink { name = link.name, path = link.path };
                        SerialisationClient.SetLater<ResourceBase>(folderLink, resource, target => resource.parent = (ResourceBase) target, context);
                        break;
                    case "audioGroup":
                        var audioGroupLink = new AudioGroupsSymbolicLink { name = link.name, path = link.path };
                        SerialisationClient.SetLater<ResourceBase>(audioGroupLink, resource, target => members[key] = target, context);
                        break;
                    case "textureGroup":
                        var textureGroupLink = new TextureGroupsSymbolicLink { name = link.name, path = link.path };
                        SerialisationClient.SetLater<ResourceBase>(textureGroupLink, resource, target => members[key] = target, context);
                        break;
                    default:
                        members[key] = new IdReferenceTypeTranslator { name = link.name, path = link.path }.GetTranslation(context);
                        break;
                }
            }
            else if (IsResource(value))
            {
                members[key] = ReadResource(value, StringMember(value, "path"), context, parentageStack);
            }
            else if (value.ValueKind == JsonValueKind.Array && value.EnumerateArray().All(IsLink))
            {
                // SetLater records no empty list, so the member starts empty; linking replaces it.
                members[key] = new List<ResourceBase>();
                var links = value.EnumerateArray().Select(ReadLink).ToList();
                SerialisationClient.SetLater<List<ResourceBase>, ResourceBase>(links, resource, list => members[key] = list, context);
            }
            else if (value.ValueKind == JsonValueKind.Array && value.EnumerateArray().All(IsResource))
            {
                members[key] = ReadNestedResources(value, context, parentageStack);
            }
            else if (key != "name" && key != "path")
            {
                members[key] = value;
            }
        }

        private static List<ResourceBase> ReadNestedResources(JsonElement array, GMSCUserDeserialisationContext context,
            List<object> parentageStack)
        {
            return array.EnumerateArray()
                .Select(nested => ReadResource(nested, StringMember(nested, "path"), context, parentageStack))
                .ToList();
        }

        private static bool IsResource(JsonElement value)
        {
            return value.ValueKind == JsonValueKind.Object && value.TryGetProperty("resourceType", out _);
        }

        private static bool IsLink(JsonElement value)
        {
            return value.ValueKind == JsonValueKind.Object && !IsResource(value)
                && value.TryGetProperty("name", out _) && value.TryGetProperty("path", out _);
        }

        private static ResourceSymbolicLink ReadLink(JsonElement value)
        {
            return new ResourceSymbolicLink { name = StringMember(value, "name"), path = StringMember(value, "path") };
        }

        private static string StringMember(JsonElement json, string key)
        {
            return json.TryGetProperty(key, out JsonElement member) ? member.GetString() : null;
        }
    }
}
