/*
 * Holds one eMedix transaction portal account's credentials and address, and checks them before
 * use: the connection mode first, then a non-empty user name, password and DSN, and the first
 * failed check returns a result with IsInvalid set and a message.
 */
namespace cyviRix.FrameworkBO.Services.Financials.Models
{
    /// <summary>
    /// Credentials and address of an eMedix transaction portal account.
    /// </summary>
    public class EmedixTransactionPortalSettings
    {
        public string UserName { get; set; }

        public string Password { get; set; }

        public string Dsn { get; set; }

        public string Https { get; set; }

        public string SubmitterId { get; set; }

        /// <summary>
        /// Settings are unusable without a connection mode, user name, password or DSN.
        /// </summary>
        public EmedixTransactionPortalSettingsCheck IsInvalid(EmedixTransactionPortalConnectionModeTypeEnum connectionModeType)
        {
            // Checking the mode first means an Undefined mode reports only that message, even when
            // the credentials are blank too.
            if (connectionModeType == EmedixTransactionPortalConnectionModeTypeEnum.Undefined)
            {
                return new EmedixTransactionPortalSettingsCheck { IsInvalid = true, IsInvalidMessage = "Connection mode is not defined" };
            }

            // Https and SubmitterId are not part of this check, so blank values there still pass.
            if (string.IsNullOrEmpty(UserName) || string.IsNullOrEmpty(Password) || string.IsNullOrEmpty(Dsn))
            {
                return new EmedixTransactionPortalSettingsCheck { IsInvalid = true, IsInvalidMessage = $"eMedix {connectionModeType} settings are not configured (user name, password and DSN are required)" };
            }

            // Unlike the failure cases above, nothing is set on this returned check.
            return new EmedixTransactionPortalSettingsCheck();
        }
    }
}
