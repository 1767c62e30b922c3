/*
 * Rhino plug-in class whose constructor stores the instance Rhino creates in the static Instance
 * property, so other code can reach the loaded plug-in.
 */
using Rhino;
using Rhino.Commands;
using Rhino.PlugIns;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace MySubstractionPlugin
{
    public class MySubstractionPlugin : PlugIn
    {
        public MySubstractionPlugin()
        {
            Instance = this;
        }

        /// <summary>Gets the only instance of the MySubstractionPlugin Plug-in.</summary>
        public static MySubstractionPlugin Instance
        { 
            get; private set;
        }
    }
}
