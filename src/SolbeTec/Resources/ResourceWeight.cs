namespace SolbeTec.Resources
{
    /// <summary>
    /// A resource of the project and its place in the project's order.
    /// </summary>
    public class ResourceWeight
    {
        public ResourceBase id;
        public int order;

        public ResourceWeight(ResourceBase id, int order)
        {
            this.id = id;
            this.order = order;
        }
    }
}
