/*
 * Groups the option flags for charge-ticket lists, with separate sort and filter settings for
 * patient lists and for provider lists.
 */
namespace cyviRix.FrameworkBO.ChargeTicket
{
    public class ChargeTicketConfig
    {
        public PatientListConfig PatientConfig { get; set; }
        public ProviderMfuListConfig ProviderConfig { get; set; }
        /// <summary>
        /// Creates both settings objects up front, so callers can set their flags without null
        /// checks.
        /// </summary>
        public ChargeTicketConfig()
        {
            PatientConfig = new PatientListConfig();
            ProviderConfig = new ProviderMfuListConfig();
        }
    }
    public class PatientListConfig
    {
        public bool IsIncludeEMProcedures { get; set; }
        public bool SortAscending { get; set; }
        public bool IsIncludePatientCategory { get; set; }
        /// <summary>
        /// Defaults: ascending sort, category included, EM procedures left out.
        /// </summary>
        public PatientListConfig()
        {
            SortAscending = true;
            IsIncludeEMProcedures = false;
            IsIncludePatientCategory = true;
        }
    }

    public class ProviderMfuListConfig
    {
        public bool SortAscending { get; set; }
        public bool IsIncludeProviderMfuCategory { get; set; }
        public bool IsIncludeOnlyEMProcedures { get; set; }
        /// <summary>
        /// Same sort and category defaults as the patient settings, with the EM-only filter off.
        /// </summary>
        public ProviderMfuListConfig()
        {
            SortAscending = true;
            IsIncludeProviderMfuCategory = true;
            IsIncludeOnlyEMProcedures = false;
        }
    }
}
