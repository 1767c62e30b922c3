/*
 * Grasshopper component that subtracts the second number from the first, gated on the license
 * state loaded by BaseCalculatorComponent. Unlike the multiplication component, an unlicensed
 * instance raises a Warning rather than an Error. It shows the stored status message and outputs
 * nothing.
 */
using System;
using Grasshopper.Kernel;
using MySubstractionComponent.Helpers;

namespace MySubstractionComponent.Components
{
    /// <summary>
    /// Subtraction component with license validation test.
    /// </summary>
    public class SubtractionComponent : BaseCalculatorComponent
    {
        public SubtractionComponent()
          : base("SubtractionComponent",
                 "SubtractTwoNumbers",
                 "Subtract two numbers",
                 "Calculator",
                 "Subtraction")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Number 1", "N1", "First number to subtract", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Number 2", "N2", "Second number to subtract", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Result", "R", "Subtraction result", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            double number1 = 0;
            double number2 = 0;

            // Each input defaults to 0. A failed read ends the solve without any message.
            if (!DA.GetData(0, ref number1)) return;
            if (!DA.GetData(1, ref number2)) return;

            // The flag is checked on every solve but never reloaded here, so it reflects only what
            // the constructor found.
            if (!isLicensed)
            {
                // License validation failed, show a warning message
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, this.licenseStatusMessage);
            }
            else
            {
                // License validation passed, perform normal calculation
                double result = number1 - number2;
                // Operand order matters: Number 1 minus Number 2, so 7 and 3 give 4 while 3 and 7
                // give -4.
                DA.SetData(0, result);
            }
        }

        protected override System.Drawing.Bitmap Icon => null; 

        /// <summary>
        /// Grasshopper matches saved instances of this component by this GUID, so it must stay
        /// stable.
        /// </summary>
        public override Guid ComponentGuid => new Guid("6acfd4df-8b96-4ba3-8bc0-7b28ee9c136c");
    }
}
