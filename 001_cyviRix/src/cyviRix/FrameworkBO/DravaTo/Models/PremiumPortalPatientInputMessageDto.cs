using System;

using cyviRix.FrameworkBO.InteliChart.Messages;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace cyviRix.FrameworkBO.DravaTo.Models
{
    /// <summary>
    /// Dto to create Message Queue
    /// </summary>
    public class PremiumPortalPatientInputMessageDto
    {
        /// <summary>
        /// Gets or sets the Message Sub Type Uid
        /// </summary>
        public Guid MessageSubTypeUid { get; set; }
        /// <summary>
        /// Gets or sets the Person Uid
        /// </summary>
        public Guid PersonUid { get; set; }
        /// <summary>
        /// Gets or sets the Encrypted value
        /// </summary>
        public string EncryptedValue { get; set; }
        /// <summary>
        /// Gets or sets the Content
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether EncryptedValue is required.
        /// </summary>
        public bool EncryptedValueIsRequired { get; set; } = true;
        /// <summary>
        /// Gets or sets the Variant
        /// </summary>
        public string Variant { get; set; } = PremiumPortalPatientInputMessageVariants.Default;
    }

    /// <summary>
    /// A static class of common variants for the Premium Portal Patient Input Message.
    /// </summary>
    public static class PremiumPortalPatientInputMessageVariants
    {
        /// <summary>
        /// The default variant
        /// </summary>
        public static string Default = "Default";
        /// <summary>
        /// The insurance card variant
        /// </summary>
        public static string InsuranceCard = "InsuranceCard";
        /// <summary>
        /// The drivers license variant
        /// </summary>
        public static string DriversLicense = "DriversLicense";
        /// <summary>
        /// The self registration variant
        /// </summary>
        public static string NewSelfRegistration = "NewSelfRegistration";
        /// <summary>
        /// The self registration error variant
        /// </summary>
        public static string SelfRegistrationError = "SelfRegistrationError";
    }
}
