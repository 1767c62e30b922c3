/*
 * Rhino command that installs a licence file the user picks. RunCommand reads the chosen .lic
 * file, Base64-decodes it into UTF-8 text and passes that text to LicenseValidator, then shows the
 * outcome in a message box. Only a Valid result re-encodes the text, writes it into the Rhino 7
 * plug-ins folder under the chosen file's name, records that path in the current user's registry
 * and expires every object in the active Grasshopper document. Cancelling the dialog returns
 * Cancel. An exception while reading, decoding or writing is reported on the command line and in a
 * dialog, and yields Failure.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Rhino;
using Rhino.Commands;
using Microsoft.Win32;
using Grasshopper;
using Eto.Forms;
using MySubstractionPlugin.Helpers;

namespace MySubstractionPlugin.Commands
{
    public class MySubLicenceUpdate : Rhino.Commands.Command
    {
        /// <summary>
        /// Subkey under HKEY_CURRENT_USER where SaveLicenseFilePath stores the installed licence
        /// location, under the value name LicenseFilePathKey.
        /// </summary>
        private const string RegistryKeyPath = @"SOFTWARE\MySubstractionProject";
        private const string LicenseFilePathKey = "LicenseFilePath";
        /// <summary>
        /// Fixed destination folder; if it is missing or cannot be written, File.WriteAllText
        /// throws and RunCommand's catch returns Failure.
        /// </summary>
        private const string RhinoPluginsPath = @"C:\Program Files\Rhino 7\Plug-ins";

        public MySubLicenceUpdate()
        {
            // Rhino constructs the command, and the constructor publishes that object through the
            // static Instance property.
            Instance = this;
        }

        public static MySubLicenceUpdate Instance { get; private set; }

        public override string EnglishName => "MySubLicenceUpdate";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Prompt for encrypted license file
            string encryptedLicenseFilePath = PromptForLicenseFile();
            // An empty path is what PromptForLicenseFile returns when the dialog is not confirmed.
            if (string.IsNullOrEmpty(encryptedLicenseFilePath))
                return Result.Cancel;

            try
            {
                // Decrypt and validate the encrypted license
                string encryptedLicenseContent = File.ReadAllText(encryptedLicenseFilePath);
                // Convert.FromBase64String throws FormatException on content that is not Base64,
                // which lands in the catch below.
                string decryptedLicenseContent = DecryptLicense(encryptedLicenseContent);

                // Check if the license file is valid and not expired
                var validationResult = LicenseValidator.IsLicenseValid(decryptedLicenseContent);
                // Shown before branching so expired and invalid licences get feedback too, not
                // only the valid case.
                ShowValidationResultMessage(validationResult);

                if (validationResult == LicenseValidator.LicenseValidationResult.Valid)
                {
                    // Encrypt the license content again before saving
                    string encryptedLicense = EncryptLicense(decryptedLicenseContent);

                    // Copy the encrypted license file to the target directory in Rhino plugins path
                    string targetFilePath = Path.Combine(RhinoPluginsPath, Path.GetFileName(encryptedLicenseFilePath));
                    File.WriteAllText(targetFilePath, encryptedLicense);

                    // Save the license file path to the registry
                    SaveLicenseFilePath(targetFilePath);

                    // Refresh Grasshopper components
                    RefreshGrasshopperComponents();
                    return Result.Success;
                }
                else
                {
                    return Result.Failure;
                }
            }
            catch (Exception ex)
            {
                RhinoApp.WriteLine("Error processing encrypted license file: " + ex.Message);
                MessageBox.Show("Error processing encrypted license file: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxType.Error);
                return Result.Failure;
            }
        }

        /// <summary>
        /// Returns the chosen path, or an empty string when the dialog is closed any way other than
        /// OK.
        /// </summary>
        private string PromptForLicenseFile()
        {
            string licenseFilePath = string.Empty;
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Filters.Add(new FileFilter("License Files", "*.lic"));
            openFileDialog.Title = "Select License File";

            // The dialog is modal and owned by Rhino's main Eto window.
            if (openFileDialog.ShowDialog(Application.Instance.MainForm) == DialogResult.Ok)
            {
                licenseFilePath = openFileDialog.FileName;
            }

            return licenseFilePath;
        }

        /// <summary>
        /// Reverses EncryptLicense step by step: Base64 text to bytes, then bytes read as UTF-8, so
        /// "QUJD" becomes "ABC".
        /// </summary>
        private string DecryptLicense(string encryptedLicenseContent)
        {
            byte[] encryptedBytes = Convert.FromBase64String(encryptedLicenseContent);
            string decryptedContent = Encoding.UTF8.GetString(encryptedBytes);
            return decryptedContent;
        }

        /// <summary>
        /// UTF-8 bytes then Base64 text, so "ABC" becomes "QUJD"; being the inverse of
        /// DecryptLicense, the written file decodes to the same licence text that was validated.
        /// </summary>
        private string EncryptLicense(string licenseContent)
        {
            byte[] licenseBytes = Encoding.UTF8.GetBytes(licenseContent);
            return Convert.ToBase64String(licenseBytes);
        }

        private void SaveLicenseFilePath(string filePath)
        {
            try
            {
                // CreateSubKey opens the key when it exists and creates it otherwise; the using
                // block releases the handle.
                using (var key = Registry.CurrentUser.CreateSubKey(RegistryKeyPath))
                {
                    if (key != null)
                    {
                        key.SetValue(LicenseFilePathKey, filePath);
                    }
                    else
                    {
                        // Thrown only to reach the catch below, so a null key is reported the same
                        // way as any other registry error.
                        throw new Exception("Failed to access or create registry key.");
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are reported and swallowed here, so the caller carries on.
                RhinoApp.WriteLine("Error saving license file path: " + ex.Message);
                MessageBox.Show("Error saving license file path: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxType.Error);
            }
        }

        private void RefreshGrasshopperComponents()
        {
            // ActiveCanvas is null when no Grasshopper canvas is open, and then the method does
            // nothing.
            var gh_doc = Instances.ActiveCanvas?.Document;
            if (gh_doc != null)
            {
                foreach (var obj in gh_doc.Objects)
                {
                    // Marks every object in the document as needing a new solution before a single
                    // NewSolution call below.
                    obj.ExpireSolution(true);
                }
                Instances.ActiveCanvas.Document.NewSolution(false);
            }
        }

        /// <summary>
        /// Maps the validator outcome to text; Invalid and any other value fall to the default
        /// message, and every case uses the Information dialog type.
        /// </summary>
        private void ShowValidationResultMessage(LicenseValidator.LicenseValidationResult validationResult)
        {
            string message = string.Empty;
            switch (validationResult)
            {
                case LicenseValidator.LicenseValidationResult.Valid:
                    message = "License file updated successfully.";
                    break;
                case LicenseValidator.LicenseValidationResult.Expired:
                    message = "License has expired. Please provide a valid license file.";
                    break;
                default:
                    message = "Invalid license file. Please provide a valid license file.";
                    break;
            }

            MessageBox.Show(message, "License Update Result", MessageBoxButtons.OK, MessageBoxType.Information);
        }
    }
}
