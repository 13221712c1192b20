/*
 * Allergy operations for a patient visit: listing history groups, deleting, updating and reading a
 * patient allergy status.
 */
using AppService.Core.Models.FND.Allergies;
using AppService.Core.Models.Patients;
using AppService.Frameworks.Validation;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces.FND
{
    public interface IFndAllergiesService
    {
        IEnumerable<AllergyHistoryGroupDto> GetAllergies(ObjectContext context, Guid patientId, Guid visitId);

        /// <summary>
        /// Delete returns a plain bool, while update returns CommandResult&lt;bool&gt;.
        /// </summary>
        bool DeleteAllergy(ObjectContext context, Guid visitId, DeleteAllergyRequestDto requestDto);

        CommandResult<bool> UpdateAllergy(ObjectContext context, Guid visitId, PatientAllergyDto patientAllergyDto);
        PatientAllergyStatusEnum GetPatientAllergyStatus(ObjectContext context, Guid historyGroupId, Guid patientId, Guid visitId);
    }
}
