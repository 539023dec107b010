/*
 * Loads a project with the YY parser and runs the post-load job so that links point at their
 * targets. It then prints each stored resource in turn, followed by its link members and,
 * indented, the resources it holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GeneratedParser;
using SerialisationCompiledCode;
using SolbeTec.Resources;

namespace LoadSample
{
    /// <summary>
    /// Loads the .yyp named on the command line and prints each resource in project order, with its
    /// folder, its resolved links and its nested resources.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var (project, postLoadJob) = SerialisationClient.LoadProject(args[0], 4, YYParser.ParseResourceBaseFile);
            // Link targets read in Print stay unset until this job runs.
            postLoadJob();
            Console.WriteLine($"{project.name}: {project.storage.Count} resources, patched: {project.PatchingDone}");
            foreach (ResourceBase resource in project.storage)
            {
                Print(resource, "");
            }
        }

        private static void Print(ResourceBase resource, string indent)
        {
            var members = ((GenericResource) resource).members;
            Console.WriteLine($"{indent}{resource.name} ({members["resourceType"]}) in {resource.parent.name}");
            foreach (var (key, value) in members)
            {
                // Members holding plain JSON values match no case and are not printed.
                switch (value)
                {
                    case IdReference reference:
                        Console.WriteLine($"{indent}  {key} -> {reference.resource.name} ({reference.resource.path})");
                        break;
                    // Resources nested in this one have it as parent. They are skipped here and
                    // printed by the recursion over references below.
                    case ResourceBase target when target.parent != resource:
                        Console.WriteLine($"{indent}  {key} -> {target.name} ({target.path})");
                        break;
                    case List<ResourceBase> list:
                        Console.WriteLine($"{indent}  {key} -> [{string.Join(", ", list.Select(item => item.name))}]");
                        break;
                }
            }
            foreach (ResourceBase child in resource.references)
            {
                Print(child, indent + "  ");
            }
        }
    }
}
