using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// What a valid appointment request names: the patient, the service site and, when found, the
    /// calendar.
    /// </summary>
    public class AppointmentRequestValdiationResult
    {
        public Patient Patient { get; set; }
        public ListServiceSite ServiceSite { get; set; }
        public ListCalendar Calendar { get; set; }
    }
}
