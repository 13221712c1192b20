/*
 * Operations for edu forms on visits: adding one, deleting several, listing them per patient and
 * visit, and adding a patient medication summary report for a Provider.
 */
using AppService.Core.Models.FND.Documents;
using AppService.Core.Models.Users.Settings;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Context;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces.FND.Documents
{
    public interface IFndEduFormService
    {
        /// <summary>
        /// Needs both the current user and that user's settings, plus the restricted visit Guids.
        /// </summary>
        CommandResult<EduFormAddResultDto> AddEduFormToVisit(ObjectContext objectContext, Guid visitId, Guid eduFormId,
            CurrentUserDto currentUser, CurrentUserSettingsDto currentUserSettingDto, IEnumerable<Guid> restrictedVisitUids);
        void AddPatientMedicationSummaryReport(ObjectContext objectContext, Guid visitUid, Provider providerKdb);

        /// <summary>
        /// The ids to delete come as a List of strings, not Guids.
        /// </summary>
        EduFormDeleteResultDto DeleteVisitEduForms(ObjectContext objectContext, Guid patientId, List<string> visitEduFormIds, CurrentUserDto currentUser);
        FndPatientEduFormsDto GetEduForms(ObjectContext objectContext, Guid patientId, Guid visitId);
    }
}
