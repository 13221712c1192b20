namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// The portal's answer to a user account check: whether the account is active.
    /// </summary>
    public class CheckUserAccountResponse : PollBaseResponse
    {
        public bool IsActive { get; set; }
    }
}
