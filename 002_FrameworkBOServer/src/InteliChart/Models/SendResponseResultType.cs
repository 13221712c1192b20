namespace FrameworkBO.Server.InteliChart.Models
{
    // matches 100 thru 101 in ListPMMessageStatus since that's what we save to the dralano db
    // matches InteliChart enums for succeeded(0), failed(1)
    public enum SendResponseResultType
    {
        /// <summary>
        /// Zero and one match the portal's codes; 100 and 101 are stored as message statuses.
        /// </summary>
        Failure = 0,
        Success = 1,
        TryAgainLater = 100,
        NotAuthorized = 101,
        AuthenticationFailed,
        NotSent,
        None,
        SuccessUnverified
    }
}
