using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.FND
{
    /// <summary>
    /// The audit description the charting services save their changes with: the visit and patient
    /// changed, or the charting area alone when no visit is involved.
    /// </summary>
    public static class FndAuditHelper
    {
        public static string CreateAuditString(Visit visit)
        {
            if (visit == null)
            {
                return GetAuditStringNoVisit();
            }
            return $"FND Visit: {visit.VisitUid} Patient: {visit.PatientUid}";
        }

        public static string GetAuditStringNoVisit()
        {
            return "FND";
        }
    }
}
