// Stand-in for Rhino 7 (RhinoCommon), which no registry serves: only the members that the project
// and the stand-in host call. It is no part of the product.
using System;

namespace Rhino
{
    public static class RhinoApp
    {
        /// <summary>A line on the host's command line: standard output.</summary>
        public static void WriteLine(string message) => Console.WriteLine(message);
    }

    public class RhinoDoc
    {
    }
}

namespace Rhino.Commands
{
    public enum Result
    {
        Success,
        Cancel,
        Failure
    }

    public enum RunMode
    {
        Interactive
    }

    public abstract class Command
    {
        public abstract string EnglishName { get; }

        protected internal abstract Result RunCommand(RhinoDoc doc, RunMode mode);
    }
}

namespace Rhino.PlugIns
{
    public abstract class PlugIn
    {
    }
}
