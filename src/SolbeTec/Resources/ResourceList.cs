/*
 * A List of resources that adds no members of its own.
 */
using System.Collections.Generic;

namespace SolbeTec.Resources
{
    public class ResourceList<T> : List<T> where T : ResourceBase
    {
    }
}
