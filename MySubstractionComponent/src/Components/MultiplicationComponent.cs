/*
 * Grasshopper component that multiplies two numbers and outputs the product, but only when the
 * license state loaded by BaseCalculatorComponent marks the instance as licensed. Otherwise it
 * reports the stored status message as an Error and leaves the output unset.
 */
using System;
using Grasshopper.Kernel;
using MySubstractionComponent.Helpers;

namespace MySubstractionComponent.Components
{
    public class MultiplicationComponent : BaseCalculatorComponent
    {
        public MultiplicationComponent()
          : base("MultiplicationComponent",
                 "MultiplyTwoNumbers",
                 "Multiply two numbers",
                 "Calculator",
                 "Multiplication")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Number 1", "N1", "First number to multiply", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Number 2", "N2", "Second number to multiply", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Result", "R", "Multiplication result", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            double number1 = 0;
            double number2 = 0;

            // Both inputs default to 0, so these reads normally succeed. If either one fails, the
            // solve ends silently with no output and no message.
            if (!DA.GetData(0, ref number1)) return;
            if (!DA.GetData(1, ref number2)) return;

            // Inputs are read before the license check, so an unlicensed instance still reads them
            // but never writes Result.
            if (!isLicensed)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, this.licenseStatusMessage);
                return;
            }

            // For example, inputs 2.5 and 4 give 10.
            double result = number1 * number2;
            DA.SetData(0, result);
        }

        protected override System.Drawing.Bitmap Icon => null;

        /// <summary>
        /// Grasshopper identifies this component in saved definitions by this GUID, so changing it
        /// breaks the link to existing instances.
        /// </summary>
        public override Guid ComponentGuid => new Guid("C827C50B-F8F6-48F6-9B8D-F5A1573923C2");
    }
}
