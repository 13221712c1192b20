/*
 * Explicit values fix each reason's integer, with None at zero as the default.
 */
namespace cyviRix.FrameworkBO.Interfaces
{
    public enum ReplacementReason
    {
        None = 0,
        Terminated = 1,
        NonBillable = 2,
        NeedsUpcode = 3,
        Prompt = 4,
        NoCode = 5
    }
}
