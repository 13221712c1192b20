/*
 * Adds a patient medication summary education form to a visit, but only when the provider's
 * settings turn on auto-adding and the visit has no form for that report yet. It returns true only
 * when a new form was created.
 */
using System.Linq;
using cyviRix.FrameworkBO.FND.Documents.Interfaces;
using cyviRix.FrameworkBO.FND.Documents.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.FND.Documents.EduForms
{
    public class FndEduFormPatientMedicationSummaryReportAdd : IFndEduFormPatientMedicationSummaryReportAdd
    {
        public bool Add(FndEduFormAddPatientMedicationSummaryReportArgs args)
        {
            // Missing provider settings are treated the same as a disabled auto-add flag: nothing
            // is added.
            if(args.ProviderKdb == null || !args.ProviderKdb.AutoAddMedicationReport)
            {
                return false;
            }

            // check to see if report exists
            FetchSpecification<VisitEduForm> fetchSpec = new FetchSpecification<VisitEduForm>(args.ObjectContext);
            fetchSpec.Qualifier = Qualifier.Format("VisitUid={0} AND ReportUid={1}", args.VisitUid, SystemGuid.ReportMedicationReviewForm);
            IEntityObjectList<VisitEduForm> items = fetchSpec.GetObjects(false);
            // An existing form for this visit and report stops a duplicate from being added.
            if(items.Any())
            {
                return false;
            }

            // The form is only created in the object context and nothing here saves it, so it is
            // stored only when that context is committed elsewhere.
            VisitEduForm report = args.ObjectContext.CreateObject<VisitEduForm>();
            report.VisitUid  = args.VisitUid;
            report.Name      = "Patient Medication Summary";
            report.ReportUid = SystemGuid.ReportMedicationReviewForm;
            
            return true;
        }
    }
}
