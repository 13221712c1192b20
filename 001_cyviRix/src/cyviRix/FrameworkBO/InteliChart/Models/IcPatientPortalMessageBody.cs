namespace cyviRix.FrameworkBO.InteliChart.Models
{
    /// <summary>
    /// The text of a portal message (HTML line breaks).
    /// </summary>
    public class IcPatientPortalMessageBody
    {
        public string Text { get; set; }
    }
}
