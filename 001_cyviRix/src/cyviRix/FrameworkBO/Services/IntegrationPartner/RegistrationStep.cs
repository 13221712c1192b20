/*
 * Registration steps numbered 0 through 8, each with a Description text for display. Aliases under
 * other names share the same numbers and the same texts.
 */
using System.ComponentModel;

namespace cyviRix.FrameworkBO.Services.IntegrationPartner
{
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

        [Description("FHIR Registration Completed")]
        FHIRRegistrationCompleted = 6,

        [Description("Courier Configuration Saved To Webshare")]
        Save_Courier_Config_To_Webshare_Completed = 7,

        [Description("Courier Configuration Generation Skipped")]
        Generation_Of_Courier_Config_Skipped = 8,

        // The FHIR registration service names the steps above so.
        [Description("Identity Registered")] Identity_Registration_Completed = IdentityRegistered,
        /// <summary>
        /// Each alias repeats its target's Description, so a lookup that maps a value back to a
        /// field name gets the same text whichever name the runtime picks for that number.
        /// </summary>
        [Description("Api Resource Registered")] Identity_API_Registration_Completed = ApiResourceRegistered,
        [Description("FHIR Licensed")] Licence_For_FHIR_Completed = FHIRLicensed,
        [Description("Cloverleaf Discovery Registered")] Remote_Discovery_Registration_Completed = CloverleafDiscoveryRegistered,
        /// <summary>
        /// DirectConnectionEstablished, FHIRRegistrationCompleted and the steps from 7 up have no
        /// alias.
        /// </summary>
        [Description("Courier Configuration Generated")] Generation_Of_Courier_Config_Completed = CourierConfigurationGenerated,
    }
}
