/*
 * One lookup returning a patient's visit attachment groups for the given patient and visit Guids.
 */
using AppService.Core.Models.FND.Documents;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Interfaces.FND.Documents
{
    public interface IFndDocumentService
    {
        FndPatientAttachmentGroupsDto GetPatientsVisitAttachments(ObjectContext objectContext, Guid patientUid, Guid visitUid);
    }
}
