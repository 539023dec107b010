namespace SolbeTec.Resources
{
    public static class ProjectInfo
    {
        /// <summary>
        /// True while the serialiser links a loaded project.
        /// </summary>
        public static bool UsingGMSCSerialiser;
    }
}
