/*
 * Fixed display positions for patient menu items, one per action, numbered 1 through 25 with no
 * two currently sharing a value.
 */
namespace cyviRix.FrameworkBO.PatientMenu
{
    /// <summary>
    /// These are static readonly ints, not constants. Code in other assemblies therefore reads the
    /// current values at run time instead of copying them in when it is built.
    /// </summary>
    public static class PatientMenuItemDisplayOrder
    {
        public static readonly int DischargeExternalPatientDisplayOrder = 1;
        public static readonly int UpdateAppointmentDisplayOrder = 2;
        public static readonly int ProcessMessageDisplayOrder = 3;
        public static readonly int JoinTelehealthCallDisplayOrder = 4;
        public static readonly int SendMessageToPatient = 5;
        public static readonly int NewVisitNoteDisplayOrder = 6;
        public static readonly int NewSuperbillDisplayOrder = 7;
        public static readonly int ChargeCaptureDisplayOrder = 8;
        public static readonly int NewExternalPatientDisplayOrder = 9;
        public static readonly int PatientDashboardDisplayOrder = 10;
        public static readonly int InviteToCallDisplayOrder = 11;
        public static readonly int OpenDemographicsDisplayOrder = 12;
        public static readonly int OpenPremiumPatientPortalDisplayOrder = 13;
        public static readonly int OnePageSummaryDisplayOrder = 14;
        public static readonly int ReviewPastNotesDisplayOrder = 15;
        public static readonly int PatientHistoryDisplayOrder = 16;
        public static readonly int PatientResultsDisplayOrder = 17;
        public static readonly int AppointmentChargeTicketDisplayOrder = 18;
        public static readonly int CompletePatientCheckoutDisplayOrder = 19;
        public static readonly int PatientReportsTicketDisplayOrder = 20;
        public static readonly int AddInDisplayOrder = 21;
        public static readonly int VisitNoteDisplayOrder = 22;
        public static readonly int PatientMessageDisplayOrder = 23;
        public static readonly int NewAppointmentFromWaitingListDisplayOrder = 24;
        /// <summary>
        /// This is the highest position, so an item added after it would take 26. Inserting one
        /// earlier means shifting every later value up by one so the numbers stay distinct.
        /// </summary>
        public static readonly int DeleteWaitingListDisplayOrder = 25;
    }
}
