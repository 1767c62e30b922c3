// The start of the stand-in host for Rhino 7 with Grasshopper (no registry serves them): loads the
// plug-in and the Grasshopper library as Rhino does, then runs what is typed on its command line.
// It is no part of the product.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Commands;
using Rhino.PlugIns;

namespace Rhino
{
    /// <summary>
    /// Loads each given assembly by creating an instance of every non-abstract type assignable to
    /// PlugIn, Command, GH_AssemblyInfo, GH_AssemblyPriority or GH_Component, keying commands and
    /// component types by name. Run either runs a named command, or creates a new component, fills
    /// its inputs in order from the parsed numbers, adds it to the canvas document, solves it and
    /// prints its outputs and messages.
    /// </summary>
    public static class Host
    {
        private static readonly Dictionary<string, Command> Commands = new Dictionary<string, Command>();
        private static readonly Dictionary<string, Type> Components = new Dictionary<string, Type>();

        [STAThread]
        private static void Main(string[] args)
        {
            Start(args);
            string line;
            while ((line = Console.ReadLine()) != null)
                Run(line);
        }

        /// <summary>Creates Eto's application on the host's platform, loads the assemblies and opens an empty canvas.</summary>
        public static void Start(params string[] paths)
        {
            new Eto.Forms.Application(new HostPlatform());
            foreach (var path in paths)
                Load(path);
            Instances.ActiveCanvas = new Canvas();
        }

        public static void Load(string path)
        {
            var types = Assembly.LoadFrom(path).GetTypes().Where(type => !type.IsAbstract).ToList();
            foreach (var plugIn in Create<PlugIn>(types))
                RhinoApp.WriteLine("Plug-in loaded: " + plugIn.GetType().Name);
            foreach (var command in Create<Command>(types))
            {
                Commands[command.EnglishName] = command;
                RhinoApp.WriteLine("Command: " + command.EnglishName);
            }
            foreach (var info in Create<GH_AssemblyInfo>(types))
                RhinoApp.WriteLine("Grasshopper library loaded: " + info.Name);
            foreach (var priority in Create<GH_AssemblyPriority>(types))
                priority.PriorityLoad();
            foreach (var component in Create<GH_Component>(types))
            {
                Components[component.Name] = component.GetType();
                RhinoApp.WriteLine("Component: " + component.Name);
            }
        }

        /// <summary>Runs one typed line: a command's name, or a component's name followed by its input numbers.</summary>
        public static void Run(string line)
        {
            var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return;
            if (Commands.TryGetValue(words[0], out var command))
            {
                RhinoApp.WriteLine("Result: " + command.RunCommand(new RhinoDoc(), RunMode.Interactive));
            }
            else if (Components.TryGetValue(words[0], out var type))
            {
                var component = (GH_Component)Activator.CreateInstance(type);
                for (int i = 1; i < words.Length; i++)
                    component.Inputs[i - 1].Value = double.Parse(words[i], CultureInfo.InvariantCulture);
                var document = Instances.ActiveCanvas.Document;
                component.Document = document;
                document.Objects.Add(component);
                document.NewSolution(false);
                foreach (var output in component.Outputs)
                    RhinoApp.WriteLine(output.NickName + (output.Value == null ? ": no result" : " = " + output.Value));
                foreach (var message in component.Messages)
                    RhinoApp.WriteLine(message.Key + ": " + message.Value);
            }
            else
            {
                RhinoApp.WriteLine("Unknown command: " + words[0]);
            }
        }

        private static IEnumerable<T> Create<T>(List<Type> types)
        {
            return types.Where(typeof(T).IsAssignableFrom).Select(type => (T)Activator.CreateInstance(type)).ToList();
        }
    }
}
