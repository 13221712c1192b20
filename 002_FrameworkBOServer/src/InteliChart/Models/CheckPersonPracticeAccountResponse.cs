namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// The portal's answer to a person account check: whether the person has an active account at
    /// the practice.
    /// </summary>
    public class CheckPersonPracticeAccountResponse : PollBaseResponse
    {
        public bool HasActiveAccount { get; set; }
    }
}
