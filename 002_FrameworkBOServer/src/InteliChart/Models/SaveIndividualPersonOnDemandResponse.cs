namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// The portal's answer to a person save.
    /// </summary>
    public class SaveIndividualPersonOnDemandResponse : PollBaseResponse
    {
    }
}
