/*
 * Base class for calculator components that decides, once per component instance, whether that
 * instance is licensed. The constructor calls LoadStoredLicense, which reads a file path from a
 * per-user registry value, base64-decodes the file's text as UTF-8, and passes the result to
 * LicenseValidator.IsLicenseValid. The outcome is kept in the protected fields isLicensed and
 * licenseStatusMessage, which derived components check in SolveInstance before they produce
 * output. LoadStoredLicense is private and runs only from the constructor, so a license added
 * later is seen only by newly created instances.
 */
using System;
using System.IO;
using System.Text;
using Grasshopper.Kernel;
using Microsoft.Win32;
using MySubstractionComponent.Helpers;

namespace MySubstractionComponent.Components
{
    public abstract class BaseCalculatorComponent : GH_Component
    {
        public const string RegistryKeyPath = @"SOFTWARE\MySubstractionProject";
        public const string LicenseFilePathKey = "LicenseFilePath";

        /// <summary>
        /// Starts false and becomes true only when validation returns Valid. Every other path,
        /// including any exception, sets it to false.
        /// </summary>
        protected bool isLicensed = false;
        /// <summary>
        /// Assigned only on a Valid result. The local variable of the same name in
        /// LoadStoredLicense shadows it, which is why the assignment uses this.
        /// </summary>
        protected string licenseFilePath = "";
        protected string licenseStatusMessage = "License required. Please run the MySubLicenceRequest command to request the license and then use the MySubLicenceUpdate command to add the license.";

        protected BaseCalculatorComponent(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {
            // Load the license during construction
            LoadStoredLicense();
        }

        /// <summary>
        /// Loads the stored license from registry, directly reads the license file, and validates it.
        /// </summary>
        private void LoadStoredLicense()
        {
            // Any exception lands in the catch below and leaves the component unlicensed, with the
            // exception text as the status. Examples are a missing file or file text that is not
            // valid base64.
            try
            {
                // Open the registry key
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(RegistryKeyPath);
                if (rk != null)
                {
                    // Get the license file path from registry
                    string licenseFilePath = rk.GetValue(LicenseFilePathKey) as string;
                    // The key is closed as soon as the single value is read, before the file work
                    // that may throw, so that path does not leave it open.
                    rk.Close();

                    // An absent value, or one that is not a string, gives null through the as
                    // cast. Like an empty string, it falls through to the 'License required'
                    // message.
                    if (!string.IsNullOrEmpty(licenseFilePath))
                    {
                        // Read license file content (encrypted)
                        string encryptedLicenseContent = File.ReadAllText(licenseFilePath);
                        // Decrypt license file content
                        string decryptedLicenseContent = DecryptLicense(encryptedLicenseContent);
                        // Validate license file content
                        LicenseValidator.LicenseValidationResult result =
                            LicenseValidator.IsLicenseValid(decryptedLicenseContent);
                        if (result == LicenseValidator.LicenseValidationResult.Valid)
                        {
                            isLicensed = true;
                            this.licenseFilePath = licenseFilePath;
                            // A Remark only annotates the component and does not stop
                            // SolveInstance from computing.
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "License file loaded successfully.");
                        }
                        else if (result == LicenseValidator.LicenseValidationResult.Expired)
                        {
                            isLicensed = false;
                            licenseStatusMessage = "License expired. Please contact the licensing company to renew the license.";
                        }
                        else
                        {
                            isLicensed = false;
                            licenseStatusMessage = "Invalid license file. Please check your license.";
                        }
                        // This runs for all three validation outcomes once a path was found. The
                        // false argument marks the solution expired without starting a recompute.
                        ExpireSolution(false);
                    }
                    else
                    {
                        isLicensed = false;
                        licenseStatusMessage = "License required. Please run the MySubLicenceRequest command to request the license and then use the MySubLicenceUpdate command to add the license.";
                    }
                }
                else
                {
                    isLicensed = false;
                    licenseStatusMessage = "License required. Please run the MySubLicenceRequest command to request the license and then use the MySubLicenceUpdate command to add the license.";
                }
            }
            catch (Exception ex)
            {
                isLicensed = false;
                licenseStatusMessage = $"Error loading stored license: {ex.Message}";
            }
        }

        /// <summary>
        /// Decrypts the license content from Base64 to plain text.
        /// </summary>
        /// <param name="encryptedLicense">The encrypted license content.</param>
        /// <returns>The decrypted license content.</returns>
        private string DecryptLicense(string encryptedLicense)
        {
            // Text that is not valid base64 throws FormatException, which propagates to the catch
            // in LoadStoredLicense.
            byte[] licenseBytes = Convert.FromBase64String(encryptedLicense);
            return Encoding.UTF8.GetString(licenseBytes);
        }
    }
}
