/*
 * The result of a settings check: a flag, and a message that explains it.
 */
namespace cyviRix.FrameworkBO.Services.Financials.Models
{
    public class EmedixTransactionPortalSettingsCheck
    {
        public bool IsInvalid { get; set; }

        public string IsInvalidMessage { get; set; }
    }
}
