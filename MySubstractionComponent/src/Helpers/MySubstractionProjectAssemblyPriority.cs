/*
 * Loads the license once when Grasshopper loads the assembly and keeps the outcome in static
 * properties shared across the process. The steps mirror
 * BaseCalculatorComponent.LoadStoredLicense: registry value, file read, base64 and UTF-8 decoding,
 * then LicenseValidator. Here a valid license is reported only through LicenseStatusMessage, with
 * no runtime message and no solution expiry. The assembly load continues whatever the result.
 */
using System;
using System.IO;
using System.Text;
using Grasshopper.Kernel;
using Microsoft.Win32;

namespace MySubstractionComponent.Helpers
{
    public class MySubstractionProjectAssemblyPriority : GH_AssemblyPriority
    {
        public const string RegistryKeyPath = @"SOFTWARE\MySubstractionProject";
        public const string LicenseFilePathKey = "LicenseFilePath";

        /// <summary>
        /// Static with a private setter, so only LoadStoredLicense in this class changes it. The
        /// value lasts for the life of the process.
        /// </summary>
        public static bool IsLicensed { get; private set; } = false;
        public static string LicenseStatusMessage { get; private set; } = "License required. Please run the MySubLicenceRequest command to request the license and then use the MySubLicenceUpdate command to add the license.";

        public override GH_LoadingInstruction PriorityLoad()
        {
            // Load stored license from registry
            LoadStoredLicense();
            // Continue is returned for every outcome, so a missing or invalid license never stops
            // the plugin from loading.
            return GH_LoadingInstruction.Continue;
        }

        /// <summary>
        /// Loads the stored license from registry and validates it.
        /// </summary>
        public void LoadStoredLicense()
        {
            // Exceptions from a missing or unreadable file or from invalid base64 are caught below
            // and recorded in LicenseStatusMessage.
            try
            {
                // Open the registry key
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(RegistryKeyPath);
                if (rk != null)
                {
                    // Get the license file path from registry
                    string licenseFilePath = rk.GetValue(LicenseFilePathKey) as string;
                    // The key is closed as soon as the value is read, before the file work that
                    // may throw.
                    rk.Close();

                    // A missing value, a value that is not a string (null through the as cast) or
                    // an empty string falls through to the 'License required' message.
                    if (!string.IsNullOrEmpty(licenseFilePath))
                    {
                        // Read encrypted license content
                        string encryptedLicenseContent = File.ReadAllText(licenseFilePath);
                        // Decrypt license content
                        string decryptedLicenseContent = DecryptLicense(encryptedLicenseContent);
                        // Validate license content
                        LicenseValidator.LicenseValidationResult result = LicenseValidator.IsLicenseValid(decryptedLicenseContent);
                        if (result == LicenseValidator.LicenseValidationResult.Valid)
                        {
                            // Unlike the component base class, this branch adds no runtime message
                            // and calls no ExpireSolution; only the static status text records
                            // success.
                            IsLicensed = true;
                            LicenseStatusMessage = "License file loaded successfully.";
                        }
                        else if (result == LicenseValidator.LicenseValidationResult.Expired)
                        {
                            IsLicensed = false;
                            LicenseStatusMessage = "License expired. Please contact the licensing company to renew the license.";
                        }
                        else
                        {
                            IsLicensed = false;
                            LicenseStatusMessage = "Invalid license file. Please check your license.";
                        }
                    }
                    else
                    {
                        IsLicensed = false;
                        LicenseStatusMessage = "License required. Please run the MySubLicenceRequest command to request the license and then use the MySubLicenceUpdate command to add the license.";
                    }
                }
                else
                {
                    IsLicensed = false;
                    LicenseStatusMessage = "License required. Please run the MySubLicenceRequest command to request the license and then use the MySubLicenceUpdate command to add the license.";
                }
            }
            catch (Exception ex)
            {
                IsLicensed = false;
                LicenseStatusMessage = $"Error loading stored license: {ex.Message}";
            }
        }

        /// <summary>
        /// Decrypts the license content from Base64 format to plain text.
        /// </summary>
        /// <param name="encryptedLicense">The encrypted license content.</param>
        /// <returns>The decrypted license content.</returns>
        private string DecryptLicense(string encryptedLicense)
        {
            // Text that is not valid base64 throws FormatException, which LoadStoredLicense
            // catches.
            byte[] licenseBytes = Convert.FromBase64String(encryptedLicense);
            return Encoding.UTF8.GetString(licenseBytes);
        }
    }
}
