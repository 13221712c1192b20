namespace FrameworkBO.Util.DataFormatters
{
    public partial class VisitContentSource
    {
        // Once LoadData has asked with the requested fields, the answers are cached; the formatting steps ask again
        // without them.
        private bool NeedsDX() { return NeedsDX(null); }
        private bool NeedsDSMDX() { return NeedsDSMDX(null); }
        private bool NeedsRX() { return NeedsRX(null); }
        private bool NeedsActiveMedsBeforeVisit() { return NeedsActiveMedsBeforeVisit(null); }
        private bool NeedsDiscontinuedMedsInVisit() { return NeedsDiscontinuedMedsInVisit(null); }
        private bool NeedsAttachments() { return NeedsAttachments(null); }
        private bool NeedsNextAppointment() { return NeedsNextAppointment(null); }
        private bool NeedsPlan() { return NeedsPlan(null); }
        private bool NeedsConfidentialNote() { return NeedsConfidentialNote(null); }
        private bool NeedsVitals() { return NeedsVitals(null); }
    }
}
