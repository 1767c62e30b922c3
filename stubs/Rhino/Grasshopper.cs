// Stand-in for Grasshopper, which no registry serves: a canvas with one document whose components
// hold their parameters and messages and are solved when expired. Only the members that the project
// and the stand-in host call. It is no part of the product.
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;

namespace Grasshopper
{
    public static class Instances
    {
        public static Canvas ActiveCanvas { get; set; }
    }

    public class Canvas
    {
        public GH_Document Document { get; } = new GH_Document();
    }
}

namespace Grasshopper.Kernel
{
    public enum GH_ParamAccess
    {
        item
    }

    public enum GH_RuntimeMessageLevel
    {
        Remark,
        Warning,
        Error
    }

    public enum GH_LoadingInstruction
    {
        Continue
    }

    public abstract class GH_AssemblyInfo
    {
        public abstract string Name { get; }
        public abstract Bitmap Icon { get; }
        public abstract string Description { get; }
        public abstract Guid Id { get; }
        public abstract string AuthorName { get; }
        public abstract string AuthorContact { get; }
    }

    public abstract class GH_AssemblyPriority
    {
        public abstract GH_LoadingInstruction PriorityLoad();
    }

    public class GH_Document
    {
        public List<GH_Component> Objects { get; } = new List<GH_Component>();

        /// <summary>Solves the expired components, or all of them when asked to expire all.</summary>
        public void NewSolution(bool expireAllObjects)
        {
            foreach (var component in Objects)
            {
                if (expireAllObjects || component.Expired)
                    component.Solve();
            }
        }
    }

    public interface IGH_DataAccess
    {
        bool GetData<T>(int index, ref T destination);
        bool SetData(int index, object data);
    }

    internal class Param
    {
        public Param(string nickName, object value)
        {
            NickName = nickName;
            Value = value;
        }

        public string NickName { get; }
        public object Value { get; set; }
    }

    public abstract class GH_Component
    {
        /// <summary>
        /// Only the name is kept. Nickname, description, category and subcategory are ignored,
        /// unlike Grasshopper's GH_Component, which exposes them as properties.
        /// </summary>
        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
        {
            Name = name;
            RegisterInputParams(new GH_InputParamManager(Inputs));
            RegisterOutputParams(new GH_OutputParamManager(Outputs));
        }

        public string Name { get; }
        internal List<Param> Inputs { get; } = new List<Param>();
        internal List<Param> Outputs { get; } = new List<Param>();
        internal List<KeyValuePair<GH_RuntimeMessageLevel, string>> Messages { get; } = new List<KeyValuePair<GH_RuntimeMessageLevel, string>>();
        internal GH_Document Document { get; set; }
        internal bool Expired { get; private set; } = true;

        protected virtual Bitmap Icon => null;

        public abstract Guid ComponentGuid { get; }

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);

        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);

        protected abstract void SolveInstance(IGH_DataAccess DA);

        public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text)
        {
            Messages.Add(new KeyValuePair<GH_RuntimeMessageLevel, string>(level, text));
        }

        public void ExpireSolution(bool recompute)
        {
            Expired = true;
            if (recompute)
                Document?.NewSolution(false);
        }

        internal void Solve()
        {
            Outputs.ForEach(output => output.Value = null);
            Messages.Clear();
            Expired = false;
            SolveInstance(new DataAccess(this));
        }

        public class GH_InputParamManager
        {
            private readonly List<Param> parameters;

            internal GH_InputParamManager(List<Param> parameters)
            {
                this.parameters = parameters;
            }

            public void AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access, double defaultValue)
            {
                // Keeps only the nickname and default value and ignores name, description and
                // access, whereas Grasshopper creates a number parameter that carries all of them.
                parameters.Add(new Param(nickname, defaultValue));
            }
        }

        public class GH_OutputParamManager
        {
            private readonly List<Param> parameters;

            internal GH_OutputParamManager(List<Param> parameters)
            {
                this.parameters = parameters;
            }

            public void AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access)
            {
                parameters.Add(new Param(nickname, null));
            }
        }

        private class DataAccess : IGH_DataAccess
        {
            private readonly GH_Component component;

            public DataAccess(GH_Component component)
            {
                this.component = component;
            }

            public bool GetData<T>(int index, ref T destination)
            {
                object value = component.Inputs[index].Value;
                if (value == null)
                    return false;
                destination = (T)Convert.ChangeType(value, typeof(T));
                return true;
            }

            public bool SetData(int index, object data)
            {
                component.Outputs[index].Value = data;
                return true;
            }
        }
    }
}
