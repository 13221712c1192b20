namespace cyviRix.FrameworkBO.InteliChart.Models
{
    /// <summary>
    /// This is the request that will be sent to InteliChart from AlnoLixSofware
    /// </summary>
    public class IcOnDemandRequest
    {
    }
}
