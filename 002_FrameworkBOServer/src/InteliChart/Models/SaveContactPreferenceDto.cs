namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// Sends a patient's primary contact preference to the portal.
    /// </summary>
    public class SaveContactPreferenceDto : VendorIdBase
    {
        public string VendorContactPreferenceId;
        public string ContactPreference;
        public int ContactPreferenceType;
        public string VendorPersonId;
        public string VendorPracticeId;
        public string VendorModifyDate;
    }
}
