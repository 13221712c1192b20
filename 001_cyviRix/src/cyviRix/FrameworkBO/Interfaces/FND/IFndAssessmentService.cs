using AppService.Core.Models.Common;
using AppService.Core.Models.FND.VisitAssessment;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Interfaces;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Interfaces.FND
{
    /// <summary>
    /// Assessment forms of a visit: those of the visit and of the patient's earlier visits, their
    /// deletion, and an assessment rendered through its formatting template.
    /// </summary>
    public interface IFndAssessmentService
    {
        CommandResult<VisitAssessmentDtos> GetAssessments(ObjectContext context, Guid visitId);
        CommandResult<VisitAssessmentDtos> GetHistoricalAssessments(ObjectContext context, Guid patientId, Guid visitId);
        bool DeleteAssessment(ObjectContext context, Guid visitAssessmentFormId);
        CommandResult<ViewAssessmentDto> GetAssessmentDocumentByFormattingTemplate(ObjectContext oc, IDBContext dbContext, cyviRix.FrameworkBO.FormattingTemplates.ITemplateGenerator _templateGenerator, Guid visitAssessmentFormUid);
    }
}
