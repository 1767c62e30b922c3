using System;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using MySubstractionComponent;
using MySubstractionComponent.Components;
using MySubstractionComponent.Helpers;
using Rhino;
using Xunit;
using WinForms = System.Windows.Forms;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MySubstractionProject.Tests
{
    /// <summary>Each job started as a line typed on the stand-in host's command line.</summary>
    public class JobTests
    {
        /// <summary>
        /// A licence whose expiration date is long past. WriteLicenceFile stores it Base64-encoded.
        /// </summary>
        private const string ExpiredLicence = "EXPIRATION_DATE: 2000-01-01";

        static JobTests()
        {
            // Host.Load also calls the library's PriorityLoad, which sets the licensing state from
            // the recorded licence path (the last test checks this). Here it runs with the
            // registry as it stands before any test changes it.
            Host.Start(typeof(MySubstractionPlugin.MySubstractionPlugin).Assembly.Location, typeof(MySubstractionComponentInfo).Assembly.Location);
        }

        [Fact]
        public void LicenceRequestShowsTheTemplateFilledForThisMachine()
        {
            string shown = null;
            var timer = new WinForms.Timer { Interval = 100 };
            // Type blocks until the command returns, so only this WinForms timer can reach the
            // form, and its ticks arrive through the message loop that the open dialog runs. Every
            // 100 ms it looks for the form by title. Once found, it stops, copies the single text
            // box and closes the form so that the command can finish.
            timer.Tick += (sender, e) =>
            {
                var form = WinForms.Application.OpenForms.Cast<WinForms.Form>().FirstOrDefault(f => f.Text == "License Request Template");
                if (form == null)
                    return;
                timer.Stop();
                shown = form.Controls.OfType<WinForms.TextBox>().Single().Text;
                form.Close();
            };
            timer.Start();

            string output = Type("MySubLicenceRequest");

            Assert.Contains("Result: Success", output);
            // Checks that the template was filled with this machine's name and today's date as
            // yyyyMMdd, and that no brace from the template is left.
            Assert.Contains(Environment.MachineName, shown);
            Assert.Contains(DateTime.Now.ToString("yyyyMMdd"), shown);
            Assert.DoesNotContain("{", shown);
        }

        [Theory]
        [InlineData(ExpiredLicence, "License has expired", "Failure")]
        [InlineData(null, "Error processing encrypted license file", "Failure")]
        [InlineData("", "Select License File", "Cancel")]
        public void LicenceUpdateRecordsNothingButAValidLicence(string licence, string message, string result)
        {
            string file = WriteLicenceFile(licence);
            // Starts with no recorded path, so any path found afterwards was written by the
            // command.
            using (new RecordedLicence(null))
            {
                string output = Type("MySubLicenceUpdate", licence == "" ? "" : file);

                Assert.Contains(message, output);
                Assert.EndsWith("Result: " + result + Environment.NewLine, output);
                // Registry.GetValue gives null when the key is missing, and gives the default null
                // passed here when the value is missing, so either state passes.
                Assert.Null(Registry.GetValue(@"HKEY_CURRENT_USER\" + BaseCalculatorComponent.RegistryKeyPath, BaseCalculatorComponent.LicenseFilePathKey, null));
            }
        }

        /// <summary>
        /// The same licence state gives a warning from the subtraction component and an error from
        /// the multiplication component.
        /// </summary>
        [Theory]
        [InlineData("SubtractionComponent 7 2", "", "Warning: License required. Please run the MySubLicenceRequest command")]
        [InlineData("MultiplicationComponent 3 4", "", "Error: License required. Please run the MySubLicenceRequest command")]
        [InlineData("SubtractionComponent 7 2", ExpiredLicence, "Warning: License expired.")]
        [InlineData("MultiplicationComponent 3 4", ExpiredLicence, "Error: License expired.")]
        public void ComponentsComputeNothingWithoutAValidLicence(string line, string licence, string message)
        {
            // An empty licence means no path is recorded at all. Otherwise the path points at a
            // file holding the expired licence.
            using (new RecordedLicence(licence == "" ? null : WriteLicenceFile(licence)))
            {
                string output = Type(line);

                // R is the output's nickname. Run prints "no result" when the output is still null
                // after solving, because Solve clears outputs before SolveInstance.
                Assert.Contains("R: no result", output);
                Assert.Contains(message, output);
            }
        }

        [Fact]
        public void LoadingTheLibraryWithAnUnreadableLicenceLeavesItUnlicensed()
        {
            using (new RecordedLicence(Path.Combine(Path.GetTempPath(), "no such folder", "licence.lic")))
            {
                // Loading the same path again gives back the already-loaded assembly, so the
                // static flags checked below are shared with the other tests. The host's tables
                // are written by indexer, so same-named entries are replaced.
                Host.Load(typeof(MySubstractionComponentInfo).Assembly.Location);

                Assert.False(MySubstractionProjectAssemblyPriority.IsLicensed);
                Assert.StartsWith("Error loading stored license:", MySubstractionProjectAssemblyPriority.LicenseStatusMessage);
            }
        }

        /// <summary>Types the line, answers the host's prompts with the input, and returns what the host wrote.</summary>
        private static string Type(string line, string input = "")
        {
            var output = new StringWriter();
            Console.SetOut(output);
            Console.SetIn(new StringReader(input));
            Host.Run(line);
            return output.ToString();
        }

        /// <summary>A .lic file holding the licence in Base64, or text that is no Base64 where there is none.</summary>
        private static string WriteLicenceFile(string licence)
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".lic");
            // Space and "!" are not Base64 characters, so decoding this text must fail. An empty
            // licence becomes an empty file.
            File.WriteAllText(file, licence == null ? "not Base64!" : Convert.ToBase64String(Encoding.UTF8.GetBytes(licence)));
            return file;
        }

        /// <summary>Points the recorded licence path at a file (null: none), and puts back what was there.</summary>
        private sealed class RecordedLicence : IDisposable
        {
            private readonly bool keyExisted;
            private readonly object previous;

            public RecordedLicence(string file)
            {
                using (var key = Registry.CurrentUser.OpenSubKey(BaseCalculatorComponent.RegistryKeyPath))
                {
                    keyExisted = key != null;
                    // Null when the key or the value is absent. In that case Dispose removes the
                    // value rather than writing one.
                    previous = key?.GetValue(BaseCalculatorComponent.LicenseFilePathKey);
                }
                Record(file);
            }

            public void Dispose()
            {
                // If the key was there before, only the value is restored. If not, the whole key
                // this object created is removed. The false argument keeps a missing key from
                // throwing.
                if (keyExisted)
                    Record((string)previous);
                else
                    Registry.CurrentUser.DeleteSubKeyTree(BaseCalculatorComponent.RegistryKeyPath, false);
            }

            private static void Record(string file)
            {
                // CreateSubKey opens the key if it exists. DeleteValue with false does not throw
                // when there is no value to delete.
                using (var key = Registry.CurrentUser.CreateSubKey(BaseCalculatorComponent.RegistryKeyPath))
                {
                    if (file == null)
                        key.DeleteValue(BaseCalculatorComponent.LicenseFilePathKey, false);
                    else
                        key.SetValue(BaseCalculatorComponent.LicenseFilePathKey, file);
                }
            }
        }
    }
}
