/*
 * Response outcome in which zero, the default, means Failure.
 */
namespace cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.Terminology
{
    public enum ResponseStatus
    {
        Failure = 0,
        Success = 1
    }
}
