/*
 * Builds a flat history-details DTO from a PatientHistory business object and the current visit.
 * CreatePatientHistoryDetailDto is the public entry point: it sets the id, strike-out and delete
 * flags itself and passes the question block to GetQuestion. GetQuestion calls GetAnswer for one
 * display string and GetAnswers for the answer list. The helpers take the question name, id and
 * multi-select flag from the first detail row and treat a Guid.Empty answer id as no answer.
 */
using AppService.Core.Models.FND.History;
using cyviRix.FrameworkBO.Interfaces.FND.History;
using cyviRix.Prm.BusinessObject;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.FrameworkBO.FND.History
{
    public class FndPatientHistoryFactory : IFndPatientHistoryFactory
    {
        /// <summary>
        /// Creates a patient history details dto for available BO respectively.
        /// </summary>
        /// <param name="patientHistory">patientHistory</param>
        /// <param name="visit">Current Encounter</param>
        public HistoryDetailsLinearDto CreatePatientHistoryDetailDto(PatientHistory patientHistory, Visit visit)
        {
            if (patientHistory == null)
            {
                return null;
            }

            return new HistoryDetailsLinearDto()
            {
                PatientHistoryId = GetPatientHistoryId(patientHistory),
                Question = GetQuestion(patientHistory),
                IsStrikeOut = patientHistory.InactiveDate.HasValue,
                CanDeleteFromHistory = ((patientHistory.ActiveDate == visit?.VisitDate) && !(
                                           patientHistory.Visit != null && patientHistory.Visit.IsCompleted))

            };
        }

        private System.Guid GetPatientHistoryId(PatientHistory ph)
        {
            if (ph != null)
            {
                return ph.PatientHistoryUid;
            }
            return System.Guid.Empty;
        }

        private HistoryQuestionDto GetQuestion(PatientHistory ph)
        {
            var phq = new HistoryQuestionDto();
            // With no detail rows the question comes back as an empty DTO, not null.
            if (ph != null && ph.PatientHistoryDetailPatientHistory.Count() > 0)
            {
                phq.QuestionName = ph.PatientHistoryDetailPatientHistory[0].QuestionName;
                phq.QuestionId = ph.PatientHistoryDetailPatientHistory[0].QuestionUid;
                phq.CompositeAnswerName = GetAnswer(ph);
                phq.Answers = GetAnswers(ph);
                phq.Notes = ph.Notes;
                phq.IsMultiSelect = ph.PatientHistoryDetailPatientHistory[0].Question.AllowMultiple;
            }
            return phq;
        }

        private List <HistoryAnswer> GetAnswers(PatientHistory ph)
        {
            var answers = new List<HistoryAnswer>();
            if (ph != null && ph.PatientHistoryDetailPatientHistory.Count() > 0)
            {
                if (ph.PatientHistoryDetailPatientHistory[0].Question.AllowMultiple)
                {
                    // Multi-select answers come out in ascending RecordDateTime order, and rows
                    // whose answer id is empty are skipped.
                    var filterPhDetail = ph.PatientHistoryDetailPatientHistory.GetSortedList("RecordDateTime", Neo.Core.SortDirection.ASC).Where(phd => phd.AnswerUid != System.Guid.Empty);
                    foreach(var phd in filterPhDetail)
                    {
                        var has = new HistoryAnswer()
                        {
                            AnswerId = phd.AnswerUid,
                            AnswerName = phd.AnswerName
                        };
                        answers.Add(has);
                    }
                }
                else
                {
                    // Single-select reads only the first detail row, so an empty answer id there
                    // gives an empty list.
                    var pHD = ph.PatientHistoryDetailPatientHistory[0];
                    if (pHD.AnswerUid != System.Guid.Empty)
                    {
                        var has = new HistoryAnswer()
                        {
                            AnswerId = pHD.AnswerUid,
                            AnswerName = pHD.AnswerName
                        };
                        answers.Add(has);

                    }
                }

            }
            return answers;
        }

        private string GetAnswer(PatientHistory ph)
        {
            string answerName = string.Empty;
            if (ph != null && ph.PatientHistoryDetailPatientHistory.Count() > 0)
            {
                // The joined text is used only when the question is multi-select and more than one
                // row matches the history's QuestionUid with a real answer; for example, answers A
                // then B recorded in that order give "A; B". The join itself does not filter by
                // QuestionUid.
                if (ph.PatientHistoryDetailPatientHistory[0].Question.AllowMultiple
                    && ph.PatientHistoryDetailPatientHistory.Where(phd => phd.QuestionUid == ph.QuestionUid && phd.AnswerUid != System.Guid.Empty).Count() > 1)
                {
                    answerName = string.Join("; ", ph.PatientHistoryDetailPatientHistory.GetSortedList("RecordDateTime", Neo.Core.SortDirection.ASC).Where(phd => phd.AnswerUid != System.Guid.Empty).Select(phd => phd.AnswerName).ToList());
                }
                // In any other case, or if the join produced an empty string, the first row's
                // AnswerName is used, even if it is null.
                if (string.IsNullOrEmpty(answerName))
                {
                    answerName = ph.PatientHistoryDetailPatientHistory[0].AnswerName;
                }
            }
            return answerName;
        }
    }
}
