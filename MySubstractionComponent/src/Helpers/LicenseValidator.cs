/*
 * Classifies decrypted license text as Valid, Expired or Invalid by scanning its lines for
 * EXPIRATION_DATE entries. Blank text, an unparseable date or any exception gives Invalid, and a
 * date already past gives Expired. Text with no EXPIRATION_DATE line at all is treated as Valid.
 */
using System;
using System.Globalization;
using Rhino;

namespace MySubstractionComponent.Helpers
{
    public static class LicenseValidator
    {
        public enum LicenseValidationResult
        {
            Valid,
            Expired,
            Invalid
        }
        /// <summary>
        /// Validates the license content.
        /// </summary>
        /// <param name="licenseContent">License file content in plain text format (already decrypted)</param>
        /// <returns>Validation result</returns>
        public static LicenseValidationResult IsLicenseValid(string licenseContent)
        {
            try
            {
                // Check if license content is null or empty
                if (string.IsNullOrWhiteSpace(licenseContent))
                {
                    return LicenseValidationResult.Invalid;
                }

                // Split lines
                string[] lines = licenseContent.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                DateTime? expirationDate = null;

                foreach (var line in lines)
                {
                    // Lines are checked in order and every matching line is tested, so the first
                    // expired or malformed date decides the result.
                    if (line.StartsWith("EXPIRATION_DATE:"))
                    {
                        // This takes the text between the first and second colons, trimmed. A
                        // value that is empty or contains further colons fails the exact parse
                        // below.
                        string dateString = line.Split(':')[1].Trim();
                        // The text must match yyyy-MM-dd exactly, with a four-digit year and
                        // two-digit month and day. A single-digit month or day, or any extra time
                        // part, returns Invalid.
                        if (DateTime.TryParseExact(dateString, "yyyy-MM-dd", null, DateTimeStyles.None, out DateTime parsedDate))
                        {
                            expirationDate = parsedDate;
                            // Check if the license is expired
                            if (DateTime.Now > expirationDate.Value)
                            {
                                return LicenseValidationResult.Expired;
                            }
                        }
                        else
                        {
                            return LicenseValidationResult.Invalid;
                        }
                    }
                }

                return LicenseValidationResult.Valid;
            }
            catch (Exception ex)
            {
                // The error is only logged to the Rhino command line; the caller sees only
                // Invalid.
                RhinoApp.WriteLine($"Error reading license content: {ex.Message}");
                return LicenseValidationResult.Invalid; 
            }
        }
    }
}
