using Neo.Core;

using AppService.Core.Models.OptOut;



namespace cyviRix.FrameworkBO.Util.Email
{
    /// <summary>
    /// Looks up e-mail opt-outs by access code or by address. Only the address lookup can create a
    /// record.
    /// </summary>
    public interface IEmailOptOutUtility
    {
        /// <summary>
        /// Fetches the email opt out that matches the given access code. If no opt out can be
        /// found, this does not create one and just returns null.
        /// </summary>
        EmailOptOutDto GetEmailOptOutFromAccessCode(ObjectContext objectContext, string accessCode);

        /// <summary>
        /// Fetches the email opt out that matches the given email address. If 
        /// createIfNotExists is set to true, it creates an opt out for the given email 
        /// address if one is not found that matches the criteria. If createIfNotExists
        /// is set to false, no opt out matching the criteria can be found, it just returns null.
        /// </summary>
        EmailOptOutDto GetEmailOptOutFromEmailAddress(ObjectContext objectContext, string emailAddress, bool createIfNotExists);
    }
}
