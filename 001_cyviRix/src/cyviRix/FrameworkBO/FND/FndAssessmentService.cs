/*
 * Loads visit assessment forms through named database commands, maps them to DTOs with a derived
 * score, deletes a single form, and renders one form to HTML. Both list methods fetch, map each
 * entity with Map<VisitAssessmentDto>, then set Score through GetScore, which falls back to
 * GetScoreFromData when the form's text has no digits. Rendering looks up the form, finds a
 * default ListFormattingTemplate whose parameter text names that form's AssessmentFormUid, and
 * passes it to the supplied template generator. Failures on that path come back as failed
 * CommandResults.
 */
using cyviRix.Prm.BusinessObject;
using AppService.Core.Models.FND.VisitAssessment;
using AppService.Frameworks.Core.Extensions;
using AppService.Frameworks.Validation;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Database;
using Neo.Extensions;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using cyviRix.Framework.Interfaces;
using AppService.Core.Models.Common;
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.FND
{
    public class FndAssessmentService : cyviRix.FrameworkBO.Interfaces.FND.IFndAssessmentService
    {
        /// <summary>
        /// Names of database commands; the fetch and delete methods below pass them to the context.
        /// </summary>
        private readonly string loadVisitAssessment = "LoadVisitAssessments";
        private readonly string deleteVisitAssessment = "DeleteVisitAssessment";
        private readonly string loadHistoricalAssessments = "LoadHistoricalAssessments";

        public CommandResult<VisitAssessmentDtos> GetAssessments(ObjectContext context, Guid visitId)
        {
            // The as cast gives null when the fetch returns nothing or a list of another type; the
            // DTO is then returned with VisitAssessmentsDto left at its default.
            IEntityObjectList<VisitAssessmentForm> VisitAssessmentList = context.FetchEntityList(loadVisitAssessment, "@VisitUid", visitId) as IEntityObjectList<VisitAssessmentForm>;

            VisitAssessmentDtos dtoDocumentAssessments = new VisitAssessmentDtos();

            if (VisitAssessmentList != null)
            {
                dtoDocumentAssessments.VisitAssessmentsDto = VisitAssessmentList.Select(x => x.Map<VisitAssessmentDto>()).ToList();

                //Find Score
                foreach (VisitAssessmentDto Form in dtoDocumentAssessments.VisitAssessmentsDto)
                {
                    // Score is a string and stays empty when neither Text nor Data contains
                    // digits.
                    Form.Score = GetScore(Form.Text, Form.Data);
                }

            }

            return dtoDocumentAssessments;
        }
        public CommandResult<VisitAssessmentDtos> GetHistoricalAssessments(ObjectContext context, Guid patientId, Guid visitId)
        {
            // Same flow as GetAssessments, but the fetch is filtered by both patient and visit.
            IEntityObjectList<VisitAssessmentForm> VisitAssessmentList = context.FetchEntityList(loadHistoricalAssessments, "@PatientUid", patientId, "@VisitUid", visitId) as IEntityObjectList<VisitAssessmentForm>;

            VisitAssessmentDtos dtoDocumentAssessments = new VisitAssessmentDtos();

            if (VisitAssessmentList != null)
            {
                dtoDocumentAssessments.VisitAssessmentsDto = VisitAssessmentList.Select(x => x.Map<VisitAssessmentDto>()).ToList();

                //Find Score
                foreach (VisitAssessmentDto Form in dtoDocumentAssessments.VisitAssessmentsDto)
                {
                    Form.Score = GetScore(Form.Text, Form.Data);
                }
            }

            return dtoDocumentAssessments;
        }
        public bool DeleteAssessment(ObjectContext context, Guid visitAssessmentFormId)
        {
            DbObjectContextCommand cmdDelete = new DbObjectContextCommand(deleteVisitAssessment);
            cmdDelete.AddParameter("@VisitAssessmentUid", visitAssessmentFormId);
            // The scalar is read as a nullable int. Only exactly 1 counts as success, so null,
            // zero or any other value returns false.
            int? result = context.ExecuteScalar(cmdDelete) as int?;
            if (result == 1)
                return true;
            else
                return false;
        }

        public CommandResult<ViewAssessmentDto> GetAssessmentDocumentByFormattingTemplate(ObjectContext oc, IDBContext dbContext, cyviRix.FrameworkBO.FormattingTemplates.ITemplateGenerator _templateGenerator, Guid visitAssessmentFormUid)
        {
            var viewAssessmentDto = new ViewAssessmentDto();

            // Get the Visit Assessment Form
            var assessmentForm = oc.GetObject<VisitAssessmentForm>(visitAssessmentFormUid);

            // A missing form ends the call before any template lookup.
            if (assessmentForm == null)
            {
                return CommandResult.Failure<ViewAssessmentDto>("visit assessment form not found");
            }

            viewAssessmentDto.VisitId = assessmentForm.VisitUid;
            viewAssessmentDto.VisitAssessmentId = assessmentForm.VisitAssessmentFormUid;
            viewAssessmentDto.Name = assessmentForm.Name;

            // Get the Formatting Template that will format the Document Assessment Form
            var fsFormattingTemplate = new FetchSpecification(typeof(ListFormattingTemplate));
            var qualFormattingTemplate = new DynamicQualifier();
            qualFormattingTemplate.AppendCondition("RootObjectType", DynamicQualifier.ComparisonType.Equals, "AssessmentForm");
            // Both TemplateParameters conditions are substring LIKE matches with % wildcards. A
            // template qualifies only if its parameter text contains this form's AssessmentFormUid
            // tag and an AssessmentDefault tag set to True, and its root type is AssessmentForm.
            qualFormattingTemplate.AppendCondition("TemplateParameters", DynamicQualifier.ComparisonType.Like, string.Format("%<AssessmentFormUid>{0}</AssessmentFormUid>%", assessmentForm.AssessmentFormUid));
            qualFormattingTemplate.AppendCondition("TemplateParameters", DynamicQualifier.ComparisonType.Like, "%<AssessmentDefault>True</AssessmentDefault>%"); 
            fsFormattingTemplate.Qualifier = qualFormattingTemplate.Qualifer;

            var formattingTemplateList = oc.GetObjects<ListFormattingTemplate>(fsFormattingTemplate);

            if (formattingTemplateList == null || formattingTemplateList.Count < 1) 
            { 
                return CommandResult.Failure<ViewAssessmentDto>("Formatting Model Not Found for Assessment Form"); 
            }

            // When several templates match, only the first in the returned list is used.
            string htmlFormattingTemplate = _templateGenerator.GenerateHtmlFromTemplate(dbContext, visitAssessmentFormUid, formattingTemplateList[0].FormattingTemplateUid);

            // Null or empty HTML from the generator is reported as a failure instead of returning
            // an empty document.
            if (!string.IsNullOrEmpty(htmlFormattingTemplate))
            {
                viewAssessmentDto.DocumentHtml = htmlFormattingTemplate;
            }
            else
            {
                return CommandResult.Failure<ViewAssessmentDto>("The was a problem generating the formatting model for this assessment form.");
            }

            return CommandResult.Success(viewAssessmentDto);
        }

        /// <summary>
        /// Returns the first run of digits in Text, so "Total 12 of 30" gives "12". Data is
        /// searched only when Text yields no digits. An empty string comes back when neither source
        /// has any.
        /// </summary>
        private string GetScore(string Text, string Data)
        {
            string score = "";
            if (!String.IsNullOrEmpty(Text))
            {

                score = Regex.Match(Text, @"\d+").Value;
            }

            if (String.IsNullOrWhiteSpace(score))
            {
                if (!String.IsNullOrEmpty(Data))
                {
                    score = GetScoreFromData(Data);
                }
            }
            return score;

        }
        /// <summary>
        /// Finds the first "Score", then the first "Value" at or after it, and returns the first
        /// digit run from that point. For example, {"Score":{"Value":7}} gives "7". The search is
        /// case-sensitive, and digits between "Score" and "Value" are skipped.
        /// </summary>
        private string GetScoreFromData(string Data)
        {
            string score = "";

            int first = Data.IndexOf("Score");
            // If either marker is absent, the method returns an empty string.
            if (first != -1)
            {

                int second = Data.IndexOf("Value", first);

                if (second != -1)
                {

                    string subsequent = Data.Substring(second);

                    score = Regex.Match(subsequent, @"\d+").Value;

                }

            }

            return score;
        }

    }

}
