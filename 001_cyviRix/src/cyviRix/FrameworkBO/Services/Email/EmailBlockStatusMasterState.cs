/*
 * Tri-state blocking level, running from unblocked through partially blocked to fully blocked.
 */
namespace cyviRix.FrameworkBO.Services.Email
{
    public enum EmailBlockStatusMasterState
    {
        Unblocked,
        PartiallyBlocked,
        FullyBlocked,
    }
}
