/*
 * Feeds the same licence texts to the plug-in's and the component library's LicenseValidator. Each
 * result is compared by name, because the two result enums are separate types.
 */
using Xunit;
using ComponentValidator = MySubstractionComponent.Helpers.LicenseValidator;
using PluginValidator = MySubstractionPlugin.Helpers.LicenseValidator;

namespace MySubstractionProject.Tests
{
    public class LicenseValidatorTests
    {
        [Theory]
        [InlineData("EXPIRATION_DATE: 2000-01-01", "Expired")]
        [InlineData("CUSTOMER: someone\nEXPIRATION_DATE: 2000-01-01", "Expired")]
        [InlineData("EXPIRATION_DATE: 2000-13-45", "Invalid")]
        [InlineData("", "Invalid")]
        public void BothValidatorsRejectExpiredMalformedAndEmptyLicences(string content, string expected)
        {
            Assert.Equal(expected, PluginValidator.IsLicenseValid(content).ToString());
            Assert.Equal(expected, ComponentValidator.IsLicenseValid(content).ToString());
        }

        [Fact]
        public void PluginValidatorRejectsALicenceWithoutExpirationDate()
        {
            // Only the plug-in validator is required to reject a licence with no expiration line.
            Assert.Equal(PluginValidator.LicenseValidationResult.Invalid, PluginValidator.IsLicenseValid("CUSTOMER: someone"));
        }
    }
}
