// Stand-in for the serialiser's library GMSCLibrary: only the members that this project calls.
using System;

namespace GMSCLibrary
{
    /// <summary>
    /// Carries the caller's own object through a parse, so that the parse callbacks can reach it.
    /// </summary>
    public class GMSCUserDeserialisationContext
    {
        public object UserContextObject { get; set; }
    }

    /// <summary>
    /// Marks a type that turns stored values into runtime values.
    /// </summary>
    public class GMSCTypeTranslatorAttribute : Attribute { }

    /// <summary>
    /// Marks a type that a debugger steps through.
    /// </summary>
    public class GMSCStepThroughAttribute : Attribute { }
}
