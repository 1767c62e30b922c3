/*
 * Determines a licence's status from its decoded text by locating the first line that begins with
 * EXPIRATION_DATE: and parsing a yyyy-MM-dd date from it. A date already passed gives Expired,
 * otherwise Valid. Blank text, no such line or an unparsable date gives Invalid, and any exception
 * is logged and also gives Invalid.
 */
using System;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace MySubstractionPlugin.Helpers
{
    public static class LicenseValidator
    {
        public enum LicenseValidationResult
        {
            Valid,
            Expired,
            Invalid
        }

        public static LicenseValidationResult IsLicenseValid(string licenseContent)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(licenseContent))
                {
                    return LicenseValidationResult.Invalid;
                }

                // Splitting on both CR and LF with empty entries removed handles Windows and Unix
                // line endings alike.
                string[] licenseLines = licenseContent.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var line in licenseLines)
                {
                    if (line.StartsWith("EXPIRATION_DATE:"))
                    {
                        // Takes only the text between the first and second colon, so a value
                        // containing another colon is cut short and then fails to parse.
                        var expirationDateStr = line.Split(':')[1].Trim();
                        if (DateTime.TryParseExact(expirationDateStr, "yyyy-MM-dd", null, System.Globalization.DateTimeStyles.None, out DateTime expirationDate))
                        {
                            // The parsed date has time 00:00, so a licence counts as expired from
                            // the start of its stated day in local time.
                            if (DateTime.Now > expirationDate)
                            {
                                return LicenseValidationResult.Expired;
                            }
                            return LicenseValidationResult.Valid;
                        }
                        // Only the first EXPIRATION_DATE line decides the result; later lines are
                        // never examined.
                        return LicenseValidationResult.Invalid;
                    }
                }

                return LicenseValidationResult.Invalid;
            }
            catch (Exception ex)
            {
                Rhino.RhinoApp.WriteLine("Error reading license content: " + ex.Message);
                return LicenseValidationResult.Invalid;
            }
        }
    }
}
