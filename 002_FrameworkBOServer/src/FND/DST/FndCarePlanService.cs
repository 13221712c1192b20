using System;
using System.Linq;
using AppService.Core.Models.CarePlan;
using AppService.Core.Models.FND.FndPatientCarePlan;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Server.CarePlan.Interfaces;
using Neo.Core;

namespace FrameworkBO.Server.FND.DST
{
    /// <summary>
    /// What the visit-level care-plan services share: the visit and its date, the patient's care plan (found or
    /// made), and the maps between the visit-level and the general health-concern DTOs.
    /// </summary>
    public abstract class FndCarePlanService
    {
        protected readonly IServerCarePlanService serverCarePlanService;

        protected FndCarePlanService(IServerCarePlanService serverCarePlanService)
        {
            this.serverCarePlanService = serverCarePlanService;
        }

        protected Visit GetVisit(ObjectContext oc, Guid visitUid)
        {
            return visitUid == Guid.Empty ? null : oc.GetObject<Visit>(visitUid);
        }

        /// <summary>The visit's date; today without a visit.</summary>
        protected DateTime GetVisitDate(Visit visit)
        {
            return visit != null && visit.VisitDate.HasValue ? visit.VisitDate.Value : DateTime.Today;
        }

        /// <summary>The patient's care plan (the first one made that is not deleted); null when there is none.</summary>
        protected PatientCP_CarePlan GetFndCareplan(ObjectContext oc, Guid patientUid)
        {
            return new PatientCP_CarePlanFactory(oc).Find("PatientUid = {0} AND IsDelete = {1}", patientUid, false)
                .OrderBy(c => c.IsDBNullValue("CreatedDate") ? DateTime.MaxValue : c.CreatedDate)
                .FirstOrDefault();
        }

        /// <summary>The patient's care plan, made (unsaved) when there is none.</summary>
        protected PatientCP_CarePlan FindOrCreateFndCarePlan(ObjectContext oc, Guid patientUid, Guid userUid)
        {
            PatientCP_CarePlan carePlan = GetFndCareplan(oc, patientUid);
            if (carePlan == null)
            {
                carePlan = new PatientCP_CarePlanFactory(oc).CreateObject();
                carePlan.PatientUid = patientUid;
                carePlan.Name = "Care Plan";
                carePlan.CreatedDate = DateTime.Now;
                carePlan.LastModifiedByUid = userUid;
            }
            return carePlan;
        }

        protected HealthConcernDto MapFndHealthConcernDtoToHealthConcernDto(FndHealthConcernDto concern)
        {
            return new HealthConcernDto { PatientHealthConcernsHistoryUid = concern.PatientHealthConcernsHistoryUid };
        }

        protected FndHealthConcernDto MapHealthConcernDtoToFndHealthConcernDto(HealthConcernDto concern)
        {
            return concern == null ? null : new FndHealthConcernDto { PatientHealthConcernsHistoryUid = concern.PatientHealthConcernsHistoryUid };
        }
    }
}
