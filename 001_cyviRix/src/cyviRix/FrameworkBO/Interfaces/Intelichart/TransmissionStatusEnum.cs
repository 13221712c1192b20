/*
 * Lists three transmission status choices: success only, failure only, or both together.
 */
namespace cyviRix.FrameworkBO.Interfaces.InteliChart
{
    public enum TransmissionStatusEnum
    {
        SuccessOnly,
        FailureOnly,
        Both
    }
}
