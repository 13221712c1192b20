/*
 * Holds the API key beside flags that are independent of each other; nothing here ties them
 * together, so a caller checks each flag it relies on, such as IsBlocked as well as IsActivated.
 * Metadata stays null until set.
 */
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Services.Email.Models
{
    /// <summary>
    /// Licence and activation state of the email provider.
    /// </summary>
    public class EmailProviderConfiguration
    {
        public string ApiKey { get; set; }

        public bool IsLicensed { get; set; }

        public bool IsDeveloperLicense { get; set; }

        public bool IsSetup { get; set; }

        public bool IsActivated { get; set; }

        public bool IsBlocked { get; set; }

        public bool IsReactivationRequired { get; set; }

        public Dictionary<string, string> Metadata { get; set; }
    }
}
