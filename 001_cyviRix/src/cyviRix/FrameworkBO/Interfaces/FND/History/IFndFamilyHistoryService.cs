/*
 * Declares the contract for reading, updating and deleting a patient's family history entries and
 * their disease rows. Each call is scoped by an ObjectContext, a patient and a visit, and answers
 * through a CommandResult.
 */
using AppService.Core.Models.FND.History;
using AppService.Frameworks.Validation;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces.FND.History
{
    public interface IFndFamilyHistoryService
    {
        /// <summary>
        /// The optional ids narrow the read. The caller passes in restrictedVisitUids and
        /// showDeleted rather than this contract deciding them.
        /// </summary>
        CommandResult<IList<PatientFamilyHistoryDto>> GetFamilyHistory(ObjectContext objectContext, Guid patientId, Guid visitId, List<Guid> restrictedVisitUids, bool showDeleted, Guid? diseaseId, Guid? patientFamilyHistoryId, Guid? hxRelationshipId);

        CommandResult<bool> UpdateFamilyHistory(ObjectContext objectContext, Guid patientId, Guid visitId, IList<PatientFamilyHistoryDto> updateListDto);

        CommandResult<bool> UpdateFamilyHistoryDisease(ObjectContext objectContext, Guid patientId, Guid visitId, IList<PatientFamilyHistoryDiseaseDto> updateListDto);

        /// <summary>
        /// Unlike the other writes, deletion returns a PatientFamilyHistoryDto rather than a bool.
        /// </summary>
        CommandResult<PatientFamilyHistoryDto> DeleteFamilyHistory(ObjectContext objectContext, Guid patientId,
            Guid visitId, PatientFamilyHistoryDeleteItemDto deleteDto);

        CommandResult<bool> DeleteFamilyHistoryDisease(ObjectContext objectContext, Guid patientId, Guid visitId, PatientFamilyHistoryDiseaseDto deleteDto);
    }
}
