/*
 * Holds everything one reconcile needs: the visit procedure, the request detail, the chosen
 * report, an empty ActionDetails, and audit details filled in at construction from the report,
 * procedure, visit, patient and provider. The constructor reads the report, procedure, visit and
 * RequestDetail.CurrentUser directly, so all of them must be non-null.
 */
using AppService.Core.Models.AucCdsm;
using cyviRix.FrameworkBO.Services.Cdsm.Models;
using cyviRix.Prm.BusinessObject;
namespace cyviRix.FrameworkBO.Services.AucCsdm.Actions
{
    public class ReconcileParameters
    {
        public VisitProcedure VisitProcedure { get; set; }
        public AucCdsmGetReportRequestDetailDto RequestDetail { get; }
        public AucCdsmActionDetails ActionDetails { get; }
        /// <summary>
        /// OriginalVisitProcedure is not set by the constructor and starts as null.
        /// </summary>
        public VisitProcedure OriginalVisitProcedure { get; set; }
        public CdsmReports.CdsmReport Report { get; }
        public AucCdsmAuditDetails AuditDetails { get; }

        public ReconcileParameters(
            VisitProcedure vp,
            AucCdsmGetReportRequestDetailDto requestDetail,
            CdsmReports.CdsmReport report)
        {
            ActionDetails = new AucCdsmActionDetails();
            VisitProcedure = vp;
            RequestDetail = requestDetail;
            Report = report;

            // VisitProcedureUid and OrigVisitProcedureUid both start as the incoming procedure's
            // uid. UserUid and Login are read from RequestDetail, which is assigned just above so
            // the initializer can use it.
            AuditDetails = new AucCdsmAuditDetails
            {
                CustomerId = report.CustomerId,
                SessionId = report.SessionId,
                OrigVisitProcedureCode = vp.Code,
                OrigVisitProcedureDescription = vp.Description,
                IsPerformed = vp.IsPerformed,
                SelectedCode = report.SelectedServiceCode,
                SelectedServiceText = report.SelectedServiceText,
                SelectedIndicationText = report.SelectedIndicationText,
                SelectedModifier = report.HcpcsModifier,
                GCode = report.QcdsmCode,
                AppropriatenessScore = report.AppropriatenessScore,
                ConsultationDateTime = report.ConsultationDateTime,
                VisitProcedureUid = vp.VisitProcedureUid,
                OrigVisitProcedureUid = vp.VisitProcedureUid,
                UserUid = RequestDetail.CurrentUser.UserUid,
                Login = RequestDetail.CurrentUser.Login
            };

            AddVisitDetails(AuditDetails, vp.Visit);
            AddPatientDetails(AuditDetails, vp.Visit.Patient);
            // The rendering provider is preferred, with the visit's provider as the fallback; if
            // both are null, no provider details are written.
            AddProviderDetails(AuditDetails, vp.Visit?.RenderingProvider ?? vp.Visit?.Provider);
        }
        /// <summary>
        /// These helpers are called only from the constructor, with AuditDetails, so writing
        /// through the parameter or through the property reaches the same object.
        /// </summary>
        private void AddVisitDetails(AucCdsmAuditDetails auditDetails, Visit visit)
        {
            if (visit == null)
                return;

            auditDetails.VisitUid = visit.VisitUid;
            AuditDetails.VisitIsCompleted = visit.IsCompleted;
            // Month/day/year without zero padding, unlike the day/month/year used in the reconcile
            // log.
            AuditDetails.VisitDate = visit.VisitDate.ToString("M/d/yyyy");
        }

        private void AddPatientDetails(AucCdsmAuditDetails auditDetails, Patient patient)
        {
            // A missing patient or Person leaves the name, external id and patient uid unset.
            if (patient == null || patient.Person == null)
                return;

            // First and last names are joined with one space, e.g. "First Last".
            AuditDetails.PatientName = patient.Person.FirstName + " " + patient.Person.LastName;
            AuditDetails.PatientExternalId = patient.ExternalID;
            AuditDetails.PatientUid = patient.PersonUid;
        }

        private void AddProviderDetails(AucCdsmAuditDetails auditDetails, Provider provider)
        {
            if (provider == null || provider.Person == null)
                return;

            AuditDetails.ProviderName = provider.Person.FirstName + " " + provider.Person.LastName;
            AuditDetails.ProviderUid = provider.PersonUid;
        }
    }
}
