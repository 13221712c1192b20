/*
 * Declares the server's assessment operations for a visit: reading current and historical
 * assessments, deleting, building a document and moving forward. Every result is wrapped in a
 * CommandResult.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using AppService.Core.Models.FND.VisitAssessment;
using AppService.Frameworks.Core.Mappers;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.FormattingTemplates;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Framework;
using FrameworkBO.MobileLogging;
using FrameworkBO.Server.Assessments;

namespace FrameworkBO.Server.Interfaces.Assessments
{
    public interface IAssessmentService
    {
        Task<CommandResult<VisitAssessmentDtos>> GetAssessmentsAsync(ObjectContext objectContext, Guid visitId);
        /// <summary>
        /// The only synchronous member; it needs the patient id as well as the visit id.
        /// </summary>
        CommandResult<HistoricalVisitAssessmentDtos> GetHistoricalAssessments(ObjectContext objectContext, Guid patientId, Guid visitId);
        Task<CommandResult<AssessmentDeleteResultDto>> DeleteAssessmentAsync(ObjectContext objectContext, AssessmentDeleteParams deleteParams);
        /// <summary>
        /// Takes both an ObjectContext and an IDBContext, plus an ITemplateGenerator, and works on
        /// one visit assessment form uid.
        /// </summary>
        Task<CommandResult<ViewAssessmentDto>> GetAssessmentDocumentByFormattingTemplateAsync(ObjectContext objectContext, IDBContext dbContext, ITemplateGenerator templateGenerator, Guid visitAssessmentFormUid);
        Task<CommandResult<AssessmentMoveForwardResultDto>> MoveForwardAsync(ObjectContext objectContext, AssessmentMoveForwardParams moveForwardParams);
    }
}
