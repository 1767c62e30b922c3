using Grasshopper;
using Grasshopper.Kernel;
using System;
using System.Drawing;

namespace MySubstractionComponent
{
    /// <summary>
    /// Library metadata. The empty strings leave the description and author details blank.
    /// </summary>
    public class MySubstractionComponentInfo : GH_AssemblyInfo
    {
        public override string Name => "MySubstractionComponent";

        //Return a 24x24 pixel bitmap to represent this GHA library.
        public override Bitmap Icon => null;

        //Return a short string describing the purpose of this GHA library.
        public override string Description => "";

        /// <summary>
        /// This identifies the library to Grasshopper and should stay the same between builds.
        /// </summary>
        public override Guid Id => new Guid("d9ad6f9d-7a4c-43ca-b157-d58ee5fe1d12");

        //Return a string identifying you or your company.
        public override string AuthorName => "";

        //Return a string representing your preferred contact details.
        public override string AuthorContact => "";
    }
}
