namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// The portal's answer to a practice account save.
    /// </summary>
    public class SaveIndividualPracticePersonOnDemandResponse : PollBaseResponse
    {
    }
}
