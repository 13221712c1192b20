namespace cyviRix.FrameworkBO.InteliChart.Models
{
    /// <summary>
    /// The subject line of a portal message.
    /// </summary>
    public class IcPatientPortalMessageHeader
    {
        public string Text { get; set; }
    }
}
