/*
 * Explicit values 0 through 8, with the value 0 named twice.
 */
namespace cyviRix.FrameworkBO.Services.Financials.Models
{
    public enum ResponseStatusEnum
    {
        ALL           = 0x0,
        /// <summary>
        /// All is an alias, so parsing either All or ALL gives 0, and either name may print for the
        /// value 0.
        /// </summary>
        All           = ALL,
        ACCEPTED           = 0x1,
        REJECTED           = 0x2,
        PENDING            = 0x3,
        FORWARDED          = 0x4,
        INFORMATIONAL      = 0x5,
        UNKNOWN            = 0x6,
        ERRORED            = 0x7,        
        ERROR_ONLY        = 0x8,
    }
}
