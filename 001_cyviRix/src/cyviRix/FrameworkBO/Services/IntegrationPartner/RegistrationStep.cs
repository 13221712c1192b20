using System.ComponentModel;

namespace cyviRix.FrameworkBO.Services.IntegrationPartner
{
    /// <summary>
    /// Registration steps in numeric order, each with a display description read through
    /// DescriptionAttribute.
    /// </summary>
    public enum RegistrationStep
    {
        [Description("Identity Registered")]
        IdentityRegistered = 0,

        [Description("Api Resource Registered")]
        ApiResourceRegistered = 1,

        [Description("FHIR Licensed")]
        FHIRLicensed = 2,

        [Description("Cloverleaf Discovery Registered")]
        CloverleafDiscoveryRegistered = 3,

        [Description("Direct Connection Established")]
        DirectConnectionEstablished = 4,

        [Description("Courier Configuration Generated")]
        CourierConfigurationGenerated = 5,

        /// <summary>
        /// Highest step value; any new step added after it should take the next number.
        /// </summary>
        [Description("FHIR Registration Completed")]
        FHIRRegistrationCompleted = 6,
    }
}
