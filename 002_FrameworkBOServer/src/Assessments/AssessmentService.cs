/*
 * Serves visit assessment operations: listing a visit's assessment forms with a derived score,
 * listing historical assessments for a patient and visit, deleting a form, rendering a form to
 * HTML through a formatting template, and copying a form forward to another visit. Reads go
 * through the ObjectContext, either by a named stored procedure or by a fetch specification, and
 * the injected mappers turn rows or entities into DTOs. Delete and move-forward gather errors and
 * warnings in a result DTO and pass it to the injected procedures service, which may add more.
 * Both then finish through CreateResultFromErrors, where any error makes the call fail.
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
using cyviRix.FrameworkBO.Assessments;
using cyviRix.FrameworkBO.FormattingTemplates;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Framework;
using FrameworkBO.MobileLogging;
using FrameworkBO.Server.Interfaces.Assessments;

namespace FrameworkBO.Server.Assessments
{

    public class AssessmentService : IAssessmentService
    {
        private readonly IAssessmentProceduresService _assessmentProceduresService;
        /// <summary>
        /// Maps one row of the historical assessments dataset into a DTO; the score is filled in
        /// afterwards by GetScore.
        /// </summary>
        private readonly IAutoTypeMapper<DataRow, HistoricalVisitAssessmentDto> _visitHistoricalAssessmentMapper;
        private readonly IAutoTypeMapper<VisitAssessmentForm, VisitAssessmentDto> _visitAssessmentMapper;
        private readonly string loadVisitAssessment = "LoadVisitAssessments";
        private readonly string _deleteVisitAssessment = "DeleteVisitAssessment";
        private readonly string _loadHistoricalAssessments = "LoadHistoricalAssessmentsWithHistoricCount";
        private readonly IMobileLog _logger = MobileLogger.Current;
        public AssessmentService(IAssessmentProceduresService assessmentProceduresService,
            IAutoTypeMapper<DataRow, HistoricalVisitAssessmentDto> visitHistoricalAssessmentMapper,
            IAutoTypeMapper<VisitAssessmentForm, VisitAssessmentDto> visitAssessmentMapper)
        {
            _assessmentProceduresService = assessmentProceduresService;
            _visitAssessmentMapper = visitAssessmentMapper;
            _visitHistoricalAssessmentMapper = visitHistoricalAssessmentMapper;
        }
        /// <summary>
        /// Loads the visit's forms with the stored procedure and maps each one. A null load gives
        /// an empty DTO collection rather than a failure.
        /// </summary>
        public async Task<CommandResult<VisitAssessmentDtos>> GetAssessmentsAsync(ObjectContext objectContext, Guid visitId)
        {
            var results = await objectContext.GetObjectsAsync<VisitAssessmentForm>(loadVisitAssessment, new object[] { "@VisitUid", visitId });

            var visitAssessmentsDTos = new VisitAssessmentDtos();

            if (results == null)
            {
                return visitAssessmentsDTos;
            }
            foreach (var visitAssessmentsDTo in results.Select(assessment => _visitAssessmentMapper.Map(assessment)))
            {
                // User-defined forms get an empty score instead of a parsed one. An empty form id
                // also counts as user-defined, so it gets a blank score too.
                visitAssessmentsDTo.Score = IsUserdefinedForm(objectContext, visitAssessmentsDTo.AssessmentFormId) ? "" : GetScore(visitAssessmentsDTo.Text, visitAssessmentsDTo.Data);
                visitAssessmentsDTos.VisitAssessmentsDto.Add(visitAssessmentsDTo);
            }

            return visitAssessmentsDTos;
        }

        /// <summary>
        /// Runs synchronously. Unlike GetAssessmentsAsync, it scores every row and does not check
        /// whether the form is user-defined.
        /// </summary>
        public CommandResult<HistoricalVisitAssessmentDtos> GetHistoricalAssessments(ObjectContext objectContext, Guid patientId, Guid visitId)
        {
            var assessmentsDataSet = objectContext.DbDataStore.FetchDataSet(_loadHistoricalAssessments, new object[] { "@PatientUid", patientId, "@VisitUid", visitId });

            var visitHistoricalAssessmentDtos = new HistoricalVisitAssessmentDtos()
            {
                HistoricalVisitAssessmentsDto = new List<HistoricalVisitAssessmentDto>()
            };

            // Only the first table of the dataset is read, so the procedure must return at least
            // one table.
            foreach (DataRow assessmentsDataRow in assessmentsDataSet.Tables[0].Rows)
            {
                var visitHistoricalAssessmentDto = _visitHistoricalAssessmentMapper.Map(assessmentsDataRow);
                visitHistoricalAssessmentDto.Score = GetScore(visitHistoricalAssessmentDto.Text, visitHistoricalAssessmentDto.Data);
                visitHistoricalAssessmentDtos.HistoricalVisitAssessmentsDto.Add(visitHistoricalAssessmentDto);
            }
            return visitHistoricalAssessmentDtos;
        }

        /// <summary>
        /// A form that cannot be found is reported as already deleted and succeeds. A completed
        /// visit adds only a warning, so the result is still a success, but with AssessmentDeleted
        /// left false.
        /// </summary>
        public async Task<CommandResult<AssessmentDeleteResultDto>> DeleteAssessmentAsync(ObjectContext objectContext, AssessmentDeleteParams deleteParams)
        {
            var deleteResult = new AssessmentDeleteResultDto();

            var vaf = await GetAssessmentFormAsync(objectContext, deleteParams.VisitAssessmentFormId);
            if (vaf == null)
            {
                deleteResult.AssessmentDeleted = true;
                return CreateResultFromErrors(deleteResult);
            }

            var visit = await GetVisitAsync(objectContext, vaf.VisitUid);
            if (visit.IsCompleted)
            {
                deleteResult.Warnings.Add("Cannot delete an Assessment from from a completed visit.");
                return CreateResultFromErrors(deleteResult);
            }

            // Procedures are removed before the form itself. If the procedures service adds
            // errors, the form is still deleted and flagged, but the returned result is a failure.
            DeleteProceduresFromVisit(objectContext, deleteParams, visit, vaf.AssessmentFormUid, deleteResult);

            vaf.Delete();
            deleteResult.AssessmentDeleted = true;
            return CreateResultFromErrors(deleteResult);
        }

        /// <summary>
        /// Returns true for an empty id, without any lookup. Otherwise it returns true only when
        /// the layout exists and UserDefined is 1, so a layout that is not found counts as not
        /// user-defined and gets scored.
        /// </summary>
        private bool IsUserdefinedForm(ObjectContext oc, Guid formLayoutUid)
        {
            bool isUserDefined = true;

            if (formLayoutUid != Guid.Empty)
            {
                var factory = new ListFormLayoutFactory(oc);
                var formLayout = factory.FindObject(formLayoutUid);
                isUserDefined = formLayout != null && formLayout.UserDefined == 1;
            }

            return isUserDefined;
        }

        /// <summary>
        /// Joins every error with ", " into the failure message; for example, errors "A" and "B"
        /// give "A, B". Warnings never cause failure and reach the caller only inside the success
        /// payload.
        /// </summary>
        private CommandResult<AssessmentDeleteResultDto> CreateResultFromErrors(AssessmentDeleteResultDto result)
        {
            return result.Errors.Any()
                ? CommandResult.Failure<AssessmentDeleteResultDto>(string.Join(", ", result.Errors))
                : CommandResult.Success<AssessmentDeleteResultDto>(result);

        }

        /// <summary>
        /// Fails at three points: no form, no matching template, or empty HTML. The generator
        /// receives the form uid and a template uid, and does not receive the form object itself.
        /// </summary>
        public async Task<CommandResult<ViewAssessmentDto>> GetAssessmentDocumentByFormattingTemplateAsync(ObjectContext objectContext, IDBContext dbContext, ITemplateGenerator templateGenerator, Guid visitAssessmentFormUid)
        {
            var viewAssessment = new ViewAssessmentDto();

            var visitAssessmentForm = await FetchVisitAssessmentFormAsync(objectContext, visitAssessmentFormUid);
            if (visitAssessmentForm == null)
            {
                return CommandResult.Failure<ViewAssessmentDto>("Visit assessment form not found");
            }

            PopulateViewAssessment(viewAssessment, visitAssessmentForm);

            // A null list and an empty list are treated the same way.
            var formattingTemplateList = await FetchFormattingTemplatesAsync(objectContext, visitAssessmentForm);
            if (formattingTemplateList == null || formattingTemplateList.Count < 1)
            {
                return CommandResult.Failure<ViewAssessmentDto>("Formatting Model Not Found for Assessment Form");
            }

            // When several templates match, only the first one returned is used.
            var html = templateGenerator.GenerateHtmlFromTemplate(dbContext, visitAssessmentFormUid, formattingTemplateList[0].FormattingTemplateUid);

            if (string.IsNullOrEmpty(html))
            {
                return CommandResult.Failure<ViewAssessmentDto>("There was a problem generating the formatting model for this assessment form.");
            }

            viewAssessment.DocumentHtml = html;

            return CommandResult.Success(viewAssessment);
        }

        /// <summary>
        /// Order matters. The target visit is checked first, then the source form is loaded, then a
        /// duplicate check runs, then the form is copied, and finally procedures are added. A
        /// completed target visit adds a warning and returns a success with AssessmentAdded false.
        /// </summary>
        public async Task<CommandResult<AssessmentMoveForwardResultDto>> MoveForwardAsync(ObjectContext objectContext,
            AssessmentMoveForwardParams moveForwardParams)
        {
            var result = new AssessmentMoveForwardResultDto();

            var (shouldContinue, visit) = CanUpdateVisit(objectContext, moveForwardParams.MoveForwardDto.ToVisitId, result);

            if (!shouldContinue)
                return CreateResultFromErrors(result);

            var sourceAssessmentForm = await GetAssessmentFormAsync(objectContext, moveForwardParams.MoveForwardDto.FromVisitAssessmentFormId);

            if (sourceAssessmentForm == null)
            {
                var sourceForm = moveForwardParams.MoveForwardDto.FromVisitAssessmentFormId;
                result.Errors.Add($"Source Assessment Form not found. {sourceForm}");
                return CreateResultFromErrors(result);
            }

            // When the form already exists on the target visit and does not allow multiple copies,
            // nothing is copied, yet AssessmentAdded is set and the result succeeds.
            if (!CanAddAssessmentFormToVisit(objectContext, moveForwardParams.MoveForwardDto.ToVisitId, sourceAssessmentForm))
            {
                result.AssessmentAdded = true;
                return CreateResultFromErrors(result);
            }

            // The copy happens before procedures are added, so AssessmentAdded stays true even
            // when the procedures service later adds errors and turns the result into a failure.
            VisitAssessmentCreator.MoveForward(objectContext, sourceAssessmentForm, moveForwardParams.MoveForwardDto.ToVisitId);

            result.AssessmentAdded = true;

            AddProceduresToVisit(objectContext, moveForwardParams, visit, sourceAssessmentForm, result);

            return CreateResultFromErrors(result);
        }

        /// <summary>
        /// Same behaviour as the delete overload; it is a separate method because the result DTO
        /// types differ.
        /// </summary>
        private CommandResult<AssessmentMoveForwardResultDto> CreateResultFromErrors(AssessmentMoveForwardResultDto result)
        {
            return result.Errors.Any()
                ? CommandResult.Failure<AssessmentMoveForwardResultDto>(string.Join(", ", result.Errors))
                : CommandResult.Success<AssessmentMoveForwardResultDto>(result);
        }

        /// <summary>
        /// Uses the same qualifier as GetAssessmentFormAsync.
        /// </summary>
        private async Task<VisitAssessmentForm> FetchVisitAssessmentFormAsync(ObjectContext objectContext, Guid visitAssessmentFormUid)
        {
            var fs = new FetchSpecification<VisitAssessmentForm>
            {
                Qualifier = Qualifier.Format("VisitAssessmentFormUid={0}", visitAssessmentFormUid),
            };

            return await objectContext.GetObjectAsync(fs);
        }

        private void PopulateViewAssessment(ViewAssessmentDto viewAssessment, VisitAssessmentForm visitAssessmentForm)
        {
            viewAssessment.VisitId = visitAssessmentForm.VisitUid;
            viewAssessment.VisitAssessmentId = visitAssessmentForm.VisitAssessmentFormUid;
            viewAssessment.Name = visitAssessmentForm.Name;
        }

        private async Task<IEntityObjectList<ListFormattingTemplate>> FetchFormattingTemplatesAsync(IObjectContextAsync objectContext, VisitAssessmentForm visitAssessmentForm)
        {
            var fs = CreateFetchSpecForFormattingTemplates(visitAssessmentForm);

            return await objectContext.GetObjectsAsync<ListFormattingTemplate>(fs, false, GetObjectsRules.Default, -1);
        }

        /// <summary>
        /// TemplateParameters is matched as text with XML-style tags. Each LIKE pattern is wrapped
        /// in % wildcards, so it matches the tag anywhere in the text. For form uid X, the pattern
        /// is %&lt;AssessmentFormUid&gt;X&lt;/AssessmentFormUid&gt;%. The template must also carry
        /// an AssessmentDefault tag set to True.
        /// </summary>
        private static FetchSpecification CreateFetchSpecForFormattingTemplates(VisitAssessmentForm visitAssessmentForm)
        {
            var fs = new FetchSpecification(typeof(ListFormattingTemplate));
            var qb = new DynamicQualifier();
            qb.AppendCondition("RootObjectType", DynamicQualifier.ComparisonType.Equal, "AssessmentForm");
            qb.AppendCondition("TemplateParameters", DynamicQualifier.ComparisonType.Like, $"%<AssessmentFormUid>{visitAssessmentForm.AssessmentFormUid}</AssessmentFormUid>%");
            qb.AppendCondition("TemplateParameters", DynamicQualifier.ComparisonType.Like, "%<AssessmentDefault>True</AssessmentDefault>%");
            fs.Qualifier = qb.Qualifer;
            return fs;
        }

        /// <summary>
        /// Returns whether the move may go ahead, together with the visit. An empty id fails at
        /// once without a query, and an unknown visit also fails. A completed visit is returned
        /// along with false and only a warning, so the overall result is not a failure.
        /// </summary>
        private static (bool, Visit) CanUpdateVisit(ObjectContext objectContext, Guid visitId, AssessmentMoveForwardResultDto result)
        {
            if (visitId == Guid.Empty)
            {
                result.Errors.Add("Visit not Found.");
                return (false, null);
            }

            var visit = new VisitFactory(objectContext).FindUnique("VisitUid={0}", visitId);
            if (visit == null)
            {
                result.Errors.Add("Visit not Found.");
                return (false, null);
            }

            if (visit.IsCompleted)
            {
                result.Warnings.Add("Can not add Assessment Form to a completed Visit.");
                return (false, visit);
            }
            return (true, visit);
        }

        /// <summary>
        /// AllowMulti is read through the source form's AssessmentForm, and FormLayoutUid is that
        /// form's AssessmentFormUid, which ties the procedures to the assessment definition rather
        /// than to this visit's form instance.
        /// </summary>
        private void AddProceduresToVisit(ObjectContext objectContext, AssessmentMoveForwardParams moveForwardParams, Visit visit, VisitAssessmentForm sourceAssessmentForm, AssessmentMoveForwardResultDto result)
        {
            var moveAssessment = new AddAssessmentProcedureParams
            {
                Visit = visit,
                CurrentUser = moveForwardParams.CurrentUser,
                CurrentUserSettings = moveForwardParams.CurrentUserSettings,
                FormLayoutUid = sourceAssessmentForm.AssessmentFormUid,
                AllowMulti = sourceAssessmentForm.AssessmentForm.AllowMulti,
            };

            _assessmentProceduresService.AddProcedures(objectContext, moveAssessment, result);
        }

        /// <summary>
        /// Passes the caller's restricted visit uids to the procedures service, which records its
        /// outcome in deleteResult.
        /// </summary>
        private void DeleteProceduresFromVisit(ObjectContext objectContext, AssessmentDeleteParams deleteParams,
            Visit visit, Guid assessmentFormUid,
            AssessmentDeleteResultDto deleteResult)
        {
            var deleteAssessment = new DeleteAssessmentProcedureParams
            {
                Visit = visit,
                CurrentUser = deleteParams.CurrentUser,
                RestrictedVisitUids = deleteParams.RestrictedVisitUids,
                FormLayoutUid = assessmentFormUid
            };

            _assessmentProceduresService.DeleteProcedures(objectContext, deleteAssessment, deleteResult);
        }
        
        private async Task<VisitAssessmentForm> GetAssessmentFormAsync(ObjectContext objectContext, Guid visitAssessmentFormId)
        {
            var fsAssessmentForm = new FetchSpecification<VisitAssessmentForm>
            {
                Qualifier = Qualifier.Format("VisitAssessmentFormUid={0}", visitAssessmentFormId)
            };

            return await objectContext.GetObjectAsync(fsAssessmentForm);
        }

        /// <summary>
        /// Returns true when the target visit has no form with the same assessment form and
        /// grouping, or when the form allows multiple instances. The lookup runs even when
        /// AllowMulti is true.
        /// </summary>
        private static bool CanAddAssessmentFormToVisit(ObjectContext objectContext, Guid visitId, VisitAssessmentForm vaf)
        {
            var factory = new VisitAssessmentFormFactory(objectContext);
            return factory.FindFirst("VisitUid = {0} AND AssessmentFormUid = {1} AND GroupingUid = {2}", visitId, vaf.AssessmentFormUid, vaf.GroupingUid) == null ||
                   vaf.AssessmentForm.AllowMulti;
        }

        private async Task<Visit> GetVisitAsync(ObjectContext objectContext, Guid visitId)
        {
            var fsVisit = new FetchSpecification<Visit>
            {
                Qualifier = Qualifier.Format("VisitUid={0}", visitId),
            };

            return await objectContext.GetObjectAsync(fsVisit);
        }
        /// <summary>
        /// Takes the first run of digits in Text, and falls back to Data only when Text yields
        /// none. For example, Text "Total 14 of 27" gives "14". Text "None" with Data containing
        /// Score and then Value 7 gives "7". When both yield nothing, the result is "".
        /// </summary>
        private string GetScore(string Text, string Data)
        {
            string Score = "";
            if (!string.IsNullOrEmpty(Text))
            {
                Score = Regex.Match(Text, @"\d+").Value;
            }
            if (string.IsNullOrWhiteSpace(Score) && !string.IsNullOrEmpty(Data))
            {
                Score = GetScoreFromData(Data);
            }
            return Score;
        }
        /// <summary>
        /// Searches case-sensitively for the first "Score", then for the first "Value" at or after
        /// it, then for the first digit run after that "Value", which may lie further on. For
        /// example, "&lt;Score&gt;&lt;Value&gt;12&lt;/Value&gt;&lt;/Score&gt;" has Score at 1 and
        /// Value at 8, and gives "12".
        /// </summary>
        private string GetScoreFromData(string Data)
        {
            string Score = "";

            int indexOfScore;
            if ((indexOfScore = Data.IndexOf("Score", StringComparison.Ordinal)) == -1)
            {
                return Score;
            }

            int indexOfValue;
            if ((indexOfValue = Data.IndexOf("Value", indexOfScore, StringComparison.Ordinal)) == -1)
            {
                return Score;
            }

            Score = Regex.Match(Data.Substring(indexOfValue), @"\d+").Value;
            return Score;
        }

    }
}
