using AppService.Core.Models.FND.Allergies;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.FND;
using cyviRix.FrameworkBO.Util.RxFDB;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.FrameworkBO.FND
{
    /// <summary>
    /// A patient's allergy history in one history group, read from the patient history rows and their details.
    /// </summary>
    public class FndAllergiesService : IFndAllergiesService
    {
        /// <summary>
        /// Nothing in this program calls it, and AllergyHistoryGroupDto carries no members to fill.
        /// </summary>
        public IEnumerable<AllergyHistoryGroupDto> GetAllergies(ObjectContext context, Guid patientId, Guid visitId)
        {
            throw new NotImplementedException("FndAllergiesService.GetAllergies");
        }

        /// <summary>
        /// Nothing in this program calls it, and DeleteAllergyRequestDto carries no members to read.
        /// </summary>
        public bool DeleteAllergy(ObjectContext context, Guid visitId, DeleteAllergyRequestDto requestDto)
        {
            throw new NotImplementedException("FndAllergiesService.DeleteAllergy");
        }

        /// <summary>
        /// Nothing in this program calls it, and PatientAllergyDto carries no members to read.
        /// </summary>
        public CommandResult<bool> UpdateAllergy(ObjectContext context, Guid visitId, PatientAllergyDto patientAllergyDto)
        {
            throw new NotImplementedException("FndAllergiesService.UpdateAllergy");
        }

        /// <summary>
        /// The group's entries active on the visit's date (now without a visit): any allergy among them gives
        /// Allergies; only "none" or "no known drug allergies" entries (as the drug screening reads them) give
        /// NoKnownAllergies; no entry gives NotAsked.
        /// </summary>
        public PatientAllergyStatusEnum GetPatientAllergyStatus(ObjectContext context, Guid historyGroupId, Guid patientId, Guid visitId)
        {
            Visit visit = visitId == Guid.Empty ? null : context.GetObject<Visit>(visitId);
            DateTime asOf = visit != null && visit.VisitDate.HasValue ? visit.VisitDate.Value : DateTime.Now;
            var details = new PatientHistoryFactory(context)
                .Find("PatientUid = {0} and HistoryGroupUid = {1} and ActiveDate <= {2} and (InactiveDate = {3} or InactiveDate > {4})", patientId, historyGroupId, asOf, null, asOf)
                .SelectMany(x => x.PatientHistoryDetailPatientHistory)
                .ToList();
            if (details.Any(x => DrugScreeningParametersFactory.IsDrugAllergy(x) != null))
            {
                return PatientAllergyStatusEnum.Allergies;
            }
            return details.Any() ? PatientAllergyStatusEnum.NoKnownAllergies : PatientAllergyStatusEnum.NotAsked;
        }
    }
}
