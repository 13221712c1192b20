using AppService.Core.Models.FND.History;
using AppService.Core.Models.Users;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Context;
using cyviRix.Framework.Reporting;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces.FND.History
{
    public interface IFndPatientHistoryService
    {
        /// <summary>
        /// selectedIds marks which pane types the caller already has selected.
        /// </summary>
        CommandResult<IList<HistoryGroupDto>> GetPatientHistoryPaneTypes(ObjectContext objectContext, Guid patientId, IEnumerable<Guid> selectedIds);

        /// <summary>
        /// Gets the patient history linear.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="patientId">The patient identifier.</param>
        /// <param name="visitId">The visit identifier.</param>
        /// <param name="historyGroupId">The history group identifier.</param>
        /// <param name="restrictedVisitUids">The restricted visit uids.</param>
        /// <returns>PatientHistoryLinearDto.</returns>
        PatientHistoryLinearDto GetPatientHistoryLinear(ObjectContext context, Guid patientId, Guid visitId, Guid historyGroupId, List<Guid> restrictedVisitUids, bool includeStrikeout);

        /// <summary>
        /// reason is recorded with the deletion; visitId and visitDate are optional and default to
        /// null.
        /// </summary>
        CommandResult<bool> DeletePatientHistoryLinear(ObjectContext objectContext, Guid patientId, PatientHistory patientHistory,
            string reason, CurrentUser currentUser, Guid? visitId = null, DateTime? visitDate = null);

        /// <summary>
        /// Tabular counterpart of GetPatientHistoryLinear, with the same restriction and strikeout
        /// inputs.
        /// </summary>
        PatientHistoryTabularDto GetPatientHistoryTabular(ObjectContext context, Guid patientId, Guid visitId, Guid historyGroupId,
            List<Guid> restrictedVisitUids, bool includeStrikeout);

        /// <summary>
        /// Gets the history group configuration.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="historyGroupId">The history group identifier.</param>
        /// <param name="user">The user dto.</param>
        /// <param name="providerId">The provider identifier.</param>
        /// <param name="clinicCenterId">The clinic center identifier.</param>
        /// <param name="filterToMfuIfNecessary">True if history group configuration should also be filtered based on (MFU)s if necessary</param>
        /// <returns>HistoryGroupConfigurationDto.</returns>
        HistoryGroupConfigurationDto GetHistoryGroupConfiguration(ObjectContext context, Guid historyGroupId, CurrentUserDto user, Guid providerId, Guid clinicCenterId, bool filterToMfuIfNecessary);

        /// <summary>
        /// visitId may be null for history recorded outside a visit; currentUserId is taken as a
        /// raw id, not a user object.
        /// </summary>
        CommandResult<PatientHistoryResultDto> UpdatePatientHistory(ObjectContext objectContext, Guid patientId, Guid? visitId, PatientHistoryDto updateDto, Guid currentUserId);

        /// <summary>
        /// Returns a bare bool, unlike the other writes here, which wrap their result in
        /// CommandResult.
        /// </summary>
        bool DeletePatientHistoryTabular(ObjectContext objectContext, PatientHistoryTabularDeleteDto deleteDto);
    }
}
