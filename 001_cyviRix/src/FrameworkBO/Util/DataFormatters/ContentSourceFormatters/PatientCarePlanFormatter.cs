/*
 * Turns a patient's care plans into XML document content. Each care plan list item is paired by
 * position with its full care plan. The public Format methods then write either five-column tables
 * of plan names, care team, notes, concerns, goals, interventions and goal evaluations, or
 * visit-filtered versions that leave out plans with nothing recorded for that visit. A second path
 * builds summary text: it groups the same data by care plan or by linked diagnosis into named
 * groups, then prints only the display items the caller asks for. Every output goes through the
 * writer and helpers inherited from ContentSourceFormatterBase, and values are flattened into
 * strings with inline newline markup rather than child nodes.
 */
using AppService.Core.Models.CarePlan;
using AppService.Core.Models.Common;
using FrameworkBO.FormattingTemplates.DataFormatters.ContentSourceFormatters.FormatterDtos.CareplanSummary;
using FrameworkBO.FormattingTemplates.DataFormatters.ContentSourceFormatters.FormatterDtos.DynamicGroups;
using FrameworkBO.Util.DataFormatters.ContentSourceDtos.TableDtos;
using FrameworkBO.Util.DataFormatters.ContentSourceFormatters.FormatterDtos;
using FrameworkBO.Util.Observation;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Xml;

namespace FrameworkBO.Util.DataFormatters.ContentSourceFormatters
{
    /// <summary>
    /// Holds one paired list for its whole lifetime. Each public Format method reads that list in
    /// its stored order and opens and closes exactly one element per call, so several calls write
    /// several elements from the same data.
    /// </summary>
    public class PatientCarePlanFormatter : ContentSourceFormatterBase
    {
        /// <summary>
        /// Pairs a list item with its full care plan. The list item supplies the name, care team,
        /// notes, creation dates and visit id, and the care plan supplies the concerns, goals and
        /// interventions.
        /// </summary>
        public class PatientCarePlanFormatterDto
        {
            public CarePlanListItemDto careplanItemDto { get; set; }
            public CarePlanDto careplanDto { get; set; }
        }

        /// <summary>
        /// Set only by the constructor and read by every Format method; its order is the order in
        /// which care plans appear in the output.
        /// </summary>
        private List<PatientCarePlanFormatterDto> _careplanFormatterDtoList;

        #region Constants - Placeholder Definitions
        /// <summary>
        /// Month, day and four-digit year, with month and day zero-padded to two digits; used by
        /// FormatDate for diagnosis, observation and history dates.
        /// </summary>
        private const string DATE_FORMAT = "MM/dd/yyyy";
        private const string ACTIVE_DATE = "Active Date: ";

        /// <summary>
        /// FormatCarePlanSummaryText compares the request's grouping string with GetEnumDisplayName
        /// of these two members. Any other string matches neither branch, so no grouping is built.
        /// </summary>
        public enum CareplanSummaryGroupingItems
        {
            [Display(Name = "Careplan Names")]
            CareplanNames,
            Diagnoses
        }

        /// <summary>
        /// The Map methods name their groups with GetEnumDisplayName of these members, and
        /// FormatCareplanSummaryText finds groups by exact name match, so requested display items
        /// must use the same strings. Diagnoses is only built in care plan grouping, and
        /// CareplanNames only in diagnosis grouping.
        /// </summary>
        public enum CareplanSummaryDisplayItems
        {
            [Display(Name = "Careplan Names")]
            CareplanNames,
            Diagnoses,
            Goals,
            Outcomes,
            Concerns,
            Interventions,
            Plans,
        }
        public static readonly string CareplanSummaryGroupedValue = "GroupedValue";
        public static readonly string CareplanSummaryDisplayList = "DisplayItems";
        #endregion

        /// <summary>
        /// The pairing runs before the base constructor, so mismatched or empty lists throw
        /// ArgumentException before any formatter state exists.
        /// </summary>
        public PatientCarePlanFormatter(FormatterInfoDto formatterInfo, CarePlanListDto careplanList, List<CarePlanDto> careplans)
            : this(formatterInfo, CreatePatientCarePlanFormatterDto(careplanList, careplans))
        {
        }

        /// <summary>
        /// The list is stored as given, not copied, so later changes to the caller's list show up
        /// in later Format calls.
        /// </summary>
        public PatientCarePlanFormatter(FormatterInfoDto formatterInfo, List<PatientCarePlanFormatterDto> careplanFormatterDtoList)
            : base(formatterInfo)
        {
            _careplanFormatterDtoList = careplanFormatterDtoList;
        }

        #region Careplan Summary
        /// <summary>
        /// Joins the grouping value and the display items with a colon, separating the items with
        /// commas. For example, "Diagnoses" with Goals and Plans gives "Diagnoses:Goals,Plans", and
        /// an empty display list gives "Diagnoses:".
        /// </summary>
        public static string CreateCareplanSummaryDynamicId(string groupValue, List<string> displayValues)
        {
            return $"{groupValue}:{string.Join(",", displayValues)}";
        }

        /// <summary>
        /// Joins the careplanList and careplans in CarePlanFormatterDtos to create a more easily traverseable objects
        /// </summary>
        /// <param name="careplanItemDtoList">CarePlanListDto</param>
        /// <param name="careplanDtoList">List of CarePlanDto</param>
        public static List<PatientCarePlanFormatterDto> CreatePatientCarePlanFormatterDto(CarePlanListDto careplanItemDtoList, List<CarePlanDto> careplanDtoList)
        {
            // A null list item container or a null care plan list counts as zero here, so either
            // one ends in the exception below instead of an empty result.
            int careplanItemCount = careplanItemDtoList?.CarePlans.Count ?? 0;
            int careplanCount = careplanDtoList?.Count ?? 0;
            // Pairing is purely positional, so both lists must be non-empty and equally long.
            // Three list items with two care plans throws, and so do zero with zero.
            if (careplanItemCount == 0 || careplanItemCount != careplanCount)
            {
                throw new ArgumentException("Invalid Care Plan Lists");
            }

            List<PatientCarePlanFormatterDto> resultList = new();
            // Item i of CarePlans is paired with item i of the care plan list; nothing checks that
            // the two objects describe the same plan, so callers must supply them in matching
            // order.
            for (int i=0; i<careplanItemDtoList.CarePlans.Count; i++)
            {
                resultList.Add(new PatientCarePlanFormatterDto() { careplanItemDto = careplanItemDtoList.CarePlans[i], careplanDto = careplanDtoList[i] });
            }

            return resultList;
        }

        #region Formatting Careplans & Goals/Concerns/Interventions/Outcomes
        /// <summary>
        /// Every care plan contributes its underlined name row, even when all its sections are
        /// empty. Care team and notes follow when present, then concerns, goals, interventions and
        /// goal evaluations in that fixed order, all in one borderless, headerless table.
        /// </summary>
        public void FormatAllCarePlans(string fieldName)
        {
            _writer.WriteStartElement(_prefix + fieldName);
            var table = new CSF_TableDto
            {
                Options =
                {
                    ShowBorder = false,
                    ShowHeader = false,
                    Columns = 5,
                }
            };

            foreach (var careplan in _careplanFormatterDtoList)
            {
                var planRow = FormatCarePlanNameRow(careplan.careplanItemDto);
                table.Rows.Add(planRow);

                // Adds a bold "Care Team:" heading plus one full-width row per member; a plan with
                // no members gets no heading at all.
                if (careplan.careplanItemDto.CareTeam.Any())
                {
                    table.Rows.AddRange(FormatCarePlanCareTeam(careplan.careplanItemDto.CareTeam));
                }

                if (!string.IsNullOrEmpty(careplan.careplanItemDto.Notes))
                {
                    table.Rows.AddRange(FormatCarePlanNotes(careplan.careplanItemDto.Notes!));
                }

                // Each section list starts with its bold heading row, so a count above 1 means at
                // least one real entry. A plan with no concerns returns just the heading and is
                // skipped here rather than showing an empty "Concerns:" line.
                var concernRows = FormatHealthConcernList(careplan.careplanDto.HealthConcerns.ToList());
                if (concernRows.Count > 1)
                {
                    table.Rows.AddRange(concernRows);
                }

                var goalRows = FormatGoalList(careplan.careplanDto.Goals.ToList());
                if (goalRows.Count > 1)
                {
                    table.Rows.AddRange(goalRows);
                }

                var interventionRows = FormatInterventionList(careplan.careplanDto.Interventions.ToList());
                if (interventionRows.Count > 1)
                {
                    table.Rows.AddRange(interventionRows);
                }

                // Evaluations are the reviews of all the plan's goals, flattened together. A plan
                // whose goals have no reviews shows goals but no "Goal Evaluations:" section.
                var evaluationRows = FormatGoalReviewList(careplan.careplanDto.Goals.ToList());
                if (evaluationRows.Count > 1)
                {
                    table.Rows.AddRange(evaluationRows);
                }
            }

            // Rows are only collected until here; FormatTable writes the whole table inside the
            // element opened at the top, and WriteEndElement must stay paired with that
            // WriteStartElement.
            FormatTable(table);
            _writer.WriteEndElement();
        }

        /// <summary>
        /// Unlike the Changes variants, the plan name row is always kept, so a plan without
        /// concerns still appears as its bare name.
        /// </summary>
        public void FormatAllConcerns(string fieldName)
        {
            _writer.WriteStartElement(_prefix + fieldName);
            var table = new CSF_TableDto
            {
                Options =
                {
                    ShowBorder = false,
                    ShowHeader = false,
                    Columns = 5,
                }
            };

            foreach (var careplan in _careplanFormatterDtoList)
            {
                var planRow = FormatCarePlanNameRow(careplan.careplanItemDto);
                table.Rows.Add(planRow);

                var concernRows = FormatHealthConcernList(careplan.careplanDto.HealthConcerns.ToList());
                if (concernRows.Count > 1)
                {
                    table.Rows.AddRange(concernRows);
                }
            }

            FormatTable(table);
            _writer.WriteEndElement();
        }

        /// <summary>
        /// Same shape as FormatAllConcerns but for goals. Each goal row splits into name and notes,
        /// target value, and achieve or achieved date.
        /// </summary>
        public void FormatAllGoals(string fieldName)
        {
            _writer.WriteStartElement(_prefix + fieldName);
            var table = new CSF_TableDto
            {
                Options =
                {
                    ShowBorder = false,
                    ShowHeader = false,
                    Columns = 5,
                }
            };

            foreach (var careplan in _careplanFormatterDtoList)
            {
                var planRow = FormatCarePlanNameRow(careplan.careplanItemDto);
                table.Rows.Add(planRow);

                var goalRows = FormatGoalList(careplan.careplanDto.Goals.ToList());
                if (goalRows.Count > 1)
                {
                    table.Rows.AddRange(goalRows);
                }

            }

            FormatTable(table);
            _writer.WriteEndElement();
        }

        /// <summary>
        /// Same shape for interventions, with each row holding the description and its completed
        /// time frame.
        /// </summary>
        public void FormatAllInterventions(string fieldName)
        {
            _writer.WriteStartElement(_prefix + fieldName);
            var table = new CSF_TableDto
            {
                Options =
                {
                    ShowBorder = false,
                    ShowHeader = false,
                    Columns = 5,
                }
            };

            foreach (var careplan in _careplanFormatterDtoList)
            {
                var planRow = FormatCarePlanNameRow(careplan.careplanItemDto);
                table.Rows.Add(planRow);

                var interventionRows = FormatInterventionList(careplan.careplanDto.Interventions.ToList());
                if (interventionRows.Count > 1)
                {
                    table.Rows.AddRange(interventionRows);
                }
            }

            FormatTable(table);
            _writer.WriteEndElement();

        }

        /// <summary>
        /// Lists each plan's goal review comments, with their dates, under one "Goal Evaluations:"
        /// heading per plan. Plans whose goals have no reviews show only their name.
        /// </summary>
        public void FormatAllGoalReviews(string fieldName)
        {
            _writer.WriteStartElement(_prefix + fieldName);
            var table = new CSF_TableDto
            {
                Options =
                {
                    ShowBorder = false,
                    ShowHeader = false,
                    Columns = 5,
                }
            };

            foreach (var careplan in _careplanFormatterDtoList)
            {
                var planRow = FormatCarePlanNameRow(careplan.careplanItemDto);
                table.Rows.Add(planRow);

                var goalRows = FormatGoalReviewList(careplan.careplanDto.Goals.ToList());
                if (goalRows.Count > 1)
                {
                    table.Rows.AddRange(goalRows);
                }
            }
            FormatTable(table);
            _writer.WriteEndElement();
        }

        // Generic Formatting Methods

        /// <summary>
        /// Generic methodology for formatting for all careplans changed for the linked visit
        /// Details are filtered by the provided method parameters 
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="visitUid"></param>
        public void FormatAllCarePlanChanges(string fieldName, Guid visitUid)
        {
            // Rows for each plan are buffered in resultRows so a plan can be dropped entirely when
            // nothing about it belongs to this visit. Concerns, goals and interventions are kept
            // only when their VisitId equals visitUid.
            _writer.WriteStartElement(_prefix + fieldName);
            var table = new CSF_TableDto
            {
                Options =
                {
                    ShowBorder = false,
                    ShowHeader = false,
                    Columns = 5,
                }
            };

            foreach (var careplan in _careplanFormatterDtoList)
            {
                List<CSF_RowDto> resultRows = new();

                var planRow = FormatCarePlanNameRow(careplan.careplanItemDto);
                resultRows.Add(planRow);

                // Care team and notes are not filtered by visit. A plan that has either one always
                // passes the Count > 1 check below and appears even if nothing else changed in
                // this visit.
                if (careplan.careplanItemDto.CareTeam.Any())
                {
                    resultRows.AddRange(FormatCarePlanCareTeam(careplan.careplanItemDto.CareTeam));
                }

                if (!string.IsNullOrEmpty(careplan.careplanItemDto.Notes))
                {
                    resultRows.AddRange(FormatCarePlanNotes(careplan.careplanItemDto.Notes!));
                }

                var concernRows = FormatHealthConcernList(careplan.careplanDto.HealthConcerns.Where(x => x.VisitId == visitUid).ToList());
                if (concernRows.Count > 1)
                {
                    resultRows.AddRange(concernRows);
                }

                var goalRows = FormatGoalList(careplan.careplanDto.Goals.Where(x => x.VisitId == visitUid).ToList());
                if (goalRows.Count > 1)
                {
                    resultRows.AddRange(goalRows);
                }

                var interventionRows = FormatInterventionList(careplan.careplanDto.Interventions.Where(x => x.VisitId == visitUid).ToList());
                if (interventionRows.Count > 1)
                {
                    resultRows.AddRange(interventionRows);
                }

                // Picks goals with at least one review from this visit. FormatGoalReviewList then
                // prints every review of those goals, so reviews from other visits on the same
                // goal are listed too.
                var evaluationRows = FormatGoalReviewList(careplan.careplanDto.Goals.Where(x => x.Reviews.Any(review => review.VisitId == visitUid)).ToList());
                if (evaluationRows.Count > 1)
                {
                    resultRows.AddRange(evaluationRows);
                }

                // resultRows always starts with the name row, so more than one row means some
                // section was added. A plan with two goals from this visit gives name, heading and
                // two goal rows (four rows, kept); a plan with nothing gives one row and is
                // dropped.
                if (resultRows.Count > 1) 
                {  
                    table.Rows.AddRange(resultRows);
                }

            }

            FormatTable(table);
            _writer.WriteEndElement();
        }

        /// <summary>
        /// Visit-filtered concerns only. A plan appears only when it has at least one concern whose
        /// VisitId equals visitUid, and then with its name row followed by those concerns.
        /// </summary>
        public void FormatAllConcernChanges(string fieldName, Guid visitUid)
        {
            _writer.WriteStartElement(_prefix + fieldName);
            var table = new CSF_TableDto
            {
                Options =
                {
                    ShowBorder = false,
                    ShowHeader = false,
                    Columns = 5,
                }
            };

            foreach (var careplan in _careplanFormatterDtoList)
            {
                List<CSF_RowDto> resultRows = new();

                var planRow = FormatCarePlanNameRow(careplan.careplanItemDto);
                resultRows.Add(planRow);

                var concernRows = FormatHealthConcernList(careplan.careplanDto.HealthConcerns.Where(x => x.VisitId == visitUid).ToList());
                if (concernRows.Count > 1)
                {
                    resultRows.AddRange(concernRows);
                }

                if (resultRows.Count > 1)
                {
                    table.Rows.AddRange(resultRows);
                }
            }

            FormatTable(table);
            _writer.WriteEndElement();
        }

        /// <summary>
        /// Visit-filtered goals only. Goals are matched on their own VisitId, not on their reviews,
        /// so a goal only reviewed in this visit does not make the plan appear here.
        /// </summary>
        public void FormatAllGoalChanges(string fieldName, Guid visitUid)
        {
            _writer.WriteStartElement(_prefix + fieldName);
            var table = new CSF_TableDto
            {
                Options =
                {
                    ShowBorder = false,
                    ShowHeader = false,
                    Columns = 5,
                }
            };

            foreach (var careplan in _careplanFormatterDtoList)
            {
                List<CSF_RowDto> resultRows = new();

                var planRow = FormatCarePlanNameRow(careplan.careplanItemDto);
                resultRows.Add(planRow);

                var goalRows = FormatGoalList(careplan.careplanDto.Goals.Where(x => x.VisitId == visitUid).ToList());
                if (goalRows.Count > 1)
                {
                    resultRows.AddRange(goalRows);
                }

                if (resultRows.Count > 1)
                {
                    table.Rows.AddRange(resultRows);
                }

            }

            FormatTable(table);
            _writer.WriteEndElement();
        }

        /// <summary>
        /// Visit-filtered interventions only. A plan without an intervention from this visit is
        /// left out of the table entirely, name row included.
        /// </summary>
        public void FormatAllInterventionChanges(string fieldName, Guid visitUid)
        {
            _writer.WriteStartElement(_prefix + fieldName);
            var table = new CSF_TableDto
            {
                Options =
                {
                    ShowBorder = false,
                    ShowHeader = false,
                    Columns = 5,
                }
            };

            foreach (var careplan in _careplanFormatterDtoList)
            {
                List<CSF_RowDto> resultRows = new();

                var planRow = FormatCarePlanNameRow(careplan.careplanItemDto);
                resultRows.Add(planRow);

                var interventionRows = FormatInterventionList(careplan.careplanDto.Interventions.Where(x => x.VisitId == visitUid).ToList());
                if (interventionRows.Count > 1)
                {
                    resultRows.AddRange(interventionRows);
                }

                if (resultRows.Count > 1)
                {
                    table.Rows.AddRange(resultRows);
                }
            }

            FormatTable(table);
            _writer.WriteEndElement();
        }

        /// <summary>
        /// Visit-filtered goal evaluations. A plan appears when any of its goals has a review from
        /// this visit, and every review of such goals is then listed.
        /// </summary>
        public void FormatAllGoalReviewChanges(string fieldName, Guid visitUid)
        {
            _writer.WriteStartElement(_prefix + fieldName);
            var table = new CSF_TableDto
            {
                Options =
                {
                    ShowBorder = false,
                    ShowHeader = false,
                    Columns = 5,
                }
            };

            foreach (var careplan in _careplanFormatterDtoList)
            {
                List<CSF_RowDto> resultRows = new();

                var planRow = FormatCarePlanNameRow(careplan.careplanItemDto);
                resultRows.Add(planRow);

                var evaluationRows = FormatGoalReviewList(careplan.careplanDto.Goals.Where(x => x.Reviews.Any(review => review.VisitId == visitUid)).ToList());
                if (evaluationRows.Count > 1)
                {
                    resultRows.AddRange(evaluationRows);
                }

                if (resultRows.Count > 1)
                {
                    table.Rows.AddRange(resultRows);
                }
            }
            FormatTable(table);
            _writer.WriteEndElement();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Returns a bold full-width heading row, then one full-width row per member. Each member
        /// cell holds the notes, a newline, "FullName (Relationship)", a literal newline tag and
        /// the address. String concatenation turns null parts into empty text, so a member with
        /// only a name gives a cell like "newline + Name () newline".
        /// </summary>
        private List<CSF_RowDto> FormatCarePlanCareTeam(List<CareTeamMemberDto> careteamList)
        {
            var careTeamRows = new List<CSF_RowDto> {
                new()
                {
                    Columns =
                        {
                            new CSF_CellDto
                            {
                                ColSpan = 5,
                                Value = "Care Team:",
                                Format =
                                {
                                    Bold = true
                                }
                            }
                        }
                }
            };
            careteamList.ToList().ForEach(x =>
            {
                careTeamRows.Add(new CSF_RowDto()
                {
                    Columns = new()
                    {
                        new()
                        {
                            ColSpan = 5,
                            Value = x.Notes + newlineInXml + x.FullName + " (" + x.Relationship + ")<newline/>" + x.Address
                        }
                    }
                });
            });
            return careTeamRows;
        }

        /// <summary>
        /// Always two rows: a bold "Notes:" heading and the notes text in one full-width cell.
        /// Callers only invoke it when the notes are non-empty.
        /// </summary>
        private List<CSF_RowDto> FormatCarePlanNotes(string carePlanNotes)
        {
            var notesRows = new List<CSF_RowDto> {
                new()
                {
                    Columns =
                        {
                            new CSF_CellDto
                            {
                                ColSpan = 5,
                                Value = "Notes:",
                                Format =
                                {
                                    Bold = true
                                }
                            }
                        }
                }
            };
            notesRows.Add(new CSF_RowDto()
            {
                Columns = new List<CSF_CellDto> { new() { ColSpan = 5, Value = carePlanNotes } }
            });
            return notesRows;
        }

        /// <summary>
        /// Returns the bold "Concerns:" heading followed by one row per concern. An empty input
        /// gives just the heading, which callers treat as nothing to show through their Count &gt;
        /// 1 checks.
        /// </summary>
        private List<CSF_RowDto> FormatHealthConcernList(List<HealthConcernDto> concerns)
        {
            var concernRows = new List<CSF_RowDto> {
                new()
                {
                    Columns =
                        {
                            new CSF_CellDto
                            {
                                ColSpan = 5,
                                Value = "Concerns:",
                                Format =
                                {
                                    Bold = true
                                }
                            }
                        }
                }
            };
            concerns.ToList().ForEach(x =>
            {
                concernRows.Add(FormatHealthConcern(x));
            });
            return concernRows;
        }

        /// <summary>
        /// The bold "Goals:" heading plus one three-cell row per goal; an empty list yields only
        /// the heading row.
        /// </summary>
        private List<CSF_RowDto> FormatGoalList(List<GoalDto> goals)
        {
            var goalRows = new List<CSF_RowDto> { 
                new()
                {
                    Columns =
                        {
                            new CSF_CellDto
                            {
                                ColSpan = 5,
                                Value = "Goals:",
                                Format =
                                {
                                    Bold = true
                                }
                            }
                        }
                } 
            };
            goals.ToList().ForEach(x =>
            {
                goalRows.Add(FormatGoal(x));
            });
            return goalRows;
        }

        /// <summary>
        /// The bold "Interventions:" heading plus one two-cell row per intervention; an empty list
        /// yields only the heading row.
        /// </summary>
        private List<CSF_RowDto> FormatInterventionList(List<InterventionDto> interventions)
        {
            var interventionRows = new List<CSF_RowDto> 
            {
                new()
                {
                    Columns =
                        {
                            new CSF_CellDto
                            {
                                ColSpan = 5,
                                Value = "Interventions:",
                                Format =
                                {
                                    Bold = true
                                }
                            }
                        }
                }
            };
            interventions.ToList().ForEach(x =>
            {
                interventionRows.Add(FormatIntervention(x));
            });
            return interventionRows;
        }

        /// <summary>
        /// Reviews are flattened in goal order and then review order under one heading. Goals
        /// without reviews add nothing, so three goals with no reviews still give a single heading
        /// row.
        /// </summary>
        private List<CSF_RowDto> FormatGoalReviewList(List<GoalDto> goals)
        {
            var goalReviewRows = new List<CSF_RowDto>()
            {
                new()
                {
                    Columns =
                    {
                        new CSF_CellDto
                        {
                            ColSpan = 5,
                            Value = "Goal Evaluations:",
                            Format =
                            {
                                Bold = true
                            }
                        }
                    }
                }
            };
            goals.SelectMany(x => x.Reviews).ToList().ForEach(x =>
            {
                goalReviewRows.Add(FormatGoalReview(x));
            });
            return goalReviewRows;
        }

        /// <summary>
        /// The single cell spans all five table columns and is underlined; it is the first row of
        /// each plan's block in every table this class writes.
        /// </summary>
        private CSF_RowDto FormatCarePlanNameRow(CarePlanListItemDto careplan)
        {
            var plannameRow = new CSF_RowDto();
            plannameRow.Columns.Add(new CSF_CellDto { ColSpan = 5, Value = careplan.Name, Format = { Underline = true } });
            return plannameRow;
        }

        /// <summary>
        /// The whole concern, with its notes, diagnoses, observations and history, goes into one
        /// full-width cell as a single markup string, not as separate cells.
        /// </summary>
        private CSF_RowDto FormatHealthConcern(HealthConcernDto concern)
        {
            var concernRow = new CSF_RowDto
            {
                Columns = new List<CSF_CellDto>    //Fields: Concern, Problems/Diagnoses, PatientObservationitems, Provider Notes
                {
                    new() 
                    {
                        ColSpan = 5,
                        Value = FormatHealthConcernItems(concern),
                    }
                }
            };
            return concernRow;
        }

        /// <summary>
        /// Each optional part begins with its own double newline, or is empty. A concern "Pain"
        /// with notes "x" and nothing else becomes "Pain&lt;newline/&gt;&lt;newline/&gt;x".
        /// </summary>
        private string FormatHealthConcernItems(HealthConcernDto concern)
        {
            string notes = FormatHealthConcernNotes(concern);
            string problemsAndDiagnoses = FormatHealthConcernProblemsAndDiagnoses(concern);
            string observations = FormatHealthConcernObservations(concern);
            string history = FormatHealthConcernHistory(concern);
            return concern.Concern + notes + problemsAndDiagnoses + observations + history;

        }

        private string FormatHealthConcernNotes(HealthConcernDto concern)
        {
            return (!string.IsNullOrEmpty(concern.Notes)) ? "<newline/><newline/>" + concern.Notes : "";

        }

        /// <summary>
        /// Each linked diagnosis adds a line like "Active Date: 03/05/yyyy", a newline and the
        /// diagnosis name. A missing active date leaves "Active Date: " with nothing after it,
        /// because FormatDate returns an empty string for null.
        /// </summary>
        private string FormatHealthConcernProblemsAndDiagnoses(HealthConcernDto concern)
        {
            var problemsAndDiagnoses = "";
            if (concern.RelatedPatientProblemDiagnoses.Any())
            {
                problemsAndDiagnoses = "<newline/><newline/>Problem / Diagnosis:";
                concern.RelatedPatientProblemDiagnoses.ToList().ForEach(x =>
                {
                    problemsAndDiagnoses += "<newline/>" + ACTIVE_DATE + FormatDate(x.ActiveDate) + newlineInXml + x.Name;
                });
            }

            return problemsAndDiagnoses;
        }

        /// <summary>
        /// Each observation adds its most recent perform date, a newline, then "Name: value unit".
        /// A missing unit still leaves the trailing space after the value.
        /// </summary>
        private string FormatHealthConcernObservations(HealthConcernDto concern)
        {
            var observations = "";
            if (concern.PatientObservationItems.Any())
            {
                observations += "<newline/><newline/>Patient Observations:";
                concern.PatientObservationItems.ToList().ForEach(x =>
                {
                    observations += "<newline/>Most Recent Perform Date: " + FormatDate(x.MostRecentPerformDate) + newlineInXml + x.Name + ": " + x.MostRecentValue + " " + x.UnitOfMeasure;
                });
            }
            return observations;
        }

        /// <summary>
        /// Each history entry starts with the base newline rather than a literal tag. It then gives
        /// the group name, the active date, and "Question: Answer" on the line after.
        /// </summary>
        private string FormatHealthConcernHistory(HealthConcernDto concern)
        {
            var history = "";
            if (concern.RelatedPatientHistory.Any())
            {
                history += "<newline/><newline/>Patient History:";
                concern.RelatedPatientHistory.ToList().ForEach(x =>
                {
                    history += newlineInXml + x.HistoryGroupName + "<newline/>" + ACTIVE_DATE + FormatDate(x.ActiveDate) + newlineInXml + x.QuestionValue + ": " + x.AnswerValue;
                });
            }
            return history;
        }
        /// <summary>
        /// The cell spans 2 + 2 + 1 add up to the table's five columns. The first cell holds the
        /// goal name with notes after a blank line, the second the target value, and the third the
        /// achieve or achieved date.
        /// </summary>
        private CSF_RowDto FormatGoal(GoalDto goal)
        {
            var goalRow = new CSF_RowDto
            {
                Columns = new List<CSF_CellDto> {
                    new()
                    {
                        ColSpan = 2,
                        Value = goal.Name + (string.IsNullOrEmpty(goal.Notes) ? "" : "<newline/><newline/>" + goal.Notes),
                    },
                    new() 
                    {
                        ColSpan = 2,
                        Value = FormatGoalValue(goal),
                    },
                    new() 
                    {
                        ColSpan = 1,
                        Value = FormatGoalAchieveDate(goal),
                    },
                }
            };
            return goalRow;
        }
        /// <summary>
        /// The cell spans 3 + 2 fill the five columns: the description, then the completed time
        /// frame text, which is empty when no time frame answer is set.
        /// </summary>
        private CSF_RowDto FormatIntervention(InterventionDto intervention)
        {
            var interventionRow = new CSF_RowDto
            {
                Columns = new List<CSF_CellDto>
                {
                    new()
                    {
                        ColSpan = 3,
                        Value = intervention.Description,
                    },
                    new()
                    {
                        ColSpan = 2,
                        Value = FormatTimeFrameTypeDto(intervention.CompletedTimeFrame), // Completed Date
                    },
                }
            };
            return interventionRow;
        }

        /// <summary>
        /// One full-width cell: the review's creation time rendered through NeoDate's ToString,
        /// then " - " and the comments.
        /// </summary>
        private CSF_RowDto FormatGoalReview(GoalReviewDto review)
        {
            var reviewRow = new CSF_RowDto
            {
                Columns = new List<CSF_CellDto>
                {
                    new()
                    {
                        ColSpan = 5,
                        Value = new NeoDate(review.CreatedDateTime).ToString() + " - " + review.Comments,
                    }
                }
            };
            return reviewRow;
        }

        /// <summary>
        /// A thin wrapper; the whole target-value logic lives in FormatObservationValue.
        /// </summary>
        private string FormatGoalValue(GoalDto goal)
        {
            return FormatObservationValue(goal);
        }

        /// <summary>
        /// The Achieved flag picks both the label and the time frame. An unachieved goal without a
        /// time frame answer shows just "Achieve By: ".
        /// </summary>
        private string FormatGoalAchieveDate(GoalDto goal)
        {
            return (!goal.Achieved)
                ? "Achieve By: " + FormatTimeFrameTypeDto(goal.DateToAchieveTimeFrame)
                : "Achieved On: " + FormatTimeFrameTypeDto(goal.AchievedDateTimeFrame);
        }

        /// <summary>
        /// A null time frame or an empty Answer gives an empty string even when a Date is present,
        /// because the Answer check comes first.
        /// </summary>
        private string FormatTimeFrameTypeDto(TimeFrameTypeDto timeFrame)
        {
            string completedDate = string.Empty;
            if (timeFrame != null && !string.IsNullOrEmpty(timeFrame.Answer))
            {
                completedDate = formatDateWithAnswer(timeFrame.Id, timeFrame.Answer, timeFrame.Value, timeFrame.Date);
            }
            return completedDate;
        }
        
        /// <summary>
        /// With a non-default id, each underscore in the answer is replaced by the value, and the
        /// date is added in parentheses when present: "Within _ weeks" with value "2" gives "Within
        /// 2 weeks". With the default id, only the date is shown, or nothing at all.
        /// </summary>
        private string formatDateWithAnswer(Guid id, string answer, string value, string date)
        {
            string goalDate = string.Empty;
            if (id != SystemGuid.TimeFrame_Default)
            {
                goalDate = answer.Replace("_", value);
                if (!string.IsNullOrEmpty(date))
                    goalDate += " (" + new NeoDate(date) + ")";
            }
            else
            {
                if (!string.IsNullOrEmpty(date))
                    goalDate = new NeoDate(date).ToString();
            }
            return goalDate;
        }

        /// <summary>
        /// With a non-zero operator, the enum name has its underscores turned into spaces and is
        /// followed by the formatted metric. With operator zero, the raw GoalValue is shown,
        /// followed by a space and the observation's unit when one is set.
        /// </summary>
        private string FormatObservationValue(GoalDto goalDto)
        {
            var value = goalDto.Values;

            return (value.Operator != 0)
                ? $"{value.Operator.ToString().Replace("_", " ")} {FormatMetric(goalDto)}"
                : $"{value.GoalValue}{(string.IsNullOrEmpty(goalDto.Observation?.UnitOfMeasure) ? string.Empty : $" {goalDto.Observation?.UnitOfMeasure}")}";
        }

        private string FormatMetric(GoalDto goal)
        {
            var value = goal.Values;
            // Between prints a range built from both values, unless the observation is blood
            // pressure, which already formats both values as one reading. Between with 5 and 10 on
            // a generic number gives "Between 5 to 10".
            return
                value.Operator == PatientCP_GoalHistoryBase.Operators.Between && !goal.Observation.IsBloodpressure
                    ? $"{FormatValue(goal, false, true, true, true)} to {FormatValue(goal, true, true, true, true)}"
                    : $"{FormatValue(goal, false, true, true, true)}";
        }

        /// <summary>
        /// formatValue2 picks Value2 instead of Value1, and metric picks the unit system passed to
        /// ObservationFormatter. returnBothEnglishMetric adds the other system in parentheses when
        /// the first result is non-empty. The vital-sign branches come before the null check, so
        /// most of them format 0 when the chosen value is missing.
        /// </summary>
        public string FormatValue(GoalDto goal, bool formatValue2, bool metric, bool withUnit, bool returnBothEnglishMetric)
        {
            var observation = goal.Observation;
            var value = goal.Values;
            // measurement is null only when the chosen value is null; otherwise it is that value
            // converted to double.
            double? measurement = (formatValue2 ? value.Value2 : value.Value1) == null
                ? null
                : (double)(formatValue2 ? value.Value2 : value.Value1)!;

            var metricValue = "";

            // Blood pressure ignores formatValue2, metric and returnBothEnglishMetric, and always
            // renders Value1/Value2 as one reading.
            if (observation.ControlTypeUid == SystemGuid.Control_Type_Blood_Pressure)
            {
                metricValue = GetBloodPressure(withUnit, value);
            }
            else if (observation.ControlTypeUid == SystemGuid.Control_Type_Heart_Rate)
            {
                metricValue = ObservationFormatter.GetHeartRate(withUnit, measurement ?? 0);
            }
            else if (observation.ControlTypeUid == SystemGuid.Control_Type_Head_Circumference)
            {
                if (measurement != null)
                {
                    metricValue = ObservationFormatter.GetHeadCircumference(metric, withUnit, (double)measurement);
                    if (returnBothEnglishMetric && !string.IsNullOrEmpty(metricValue))
                    {
                        metricValue = $"{metricValue} ({ObservationFormatter.GetHeadCircumference(!metric, withUnit, (double)measurement)})";
                    }
                }
            }
            else if (observation.ControlTypeUid == SystemGuid.Control_Type_Height)
            {
                // Height passes !metric to the first call and metric to the one in parentheses,
                // the reverse argument order of the weight and temperature branches. Check this
                // before changing how metric is passed.
                metricValue = ObservationFormatter.GetHeight(!metric, withUnit, measurement ?? 0);
                if (returnBothEnglishMetric && !string.IsNullOrEmpty(metricValue))
                {
                    metricValue = $"{metricValue} ({ObservationFormatter.GetHeight(metric, withUnit, measurement ?? 0)})";
                }
            }
            else if (observation.ControlTypeUid == SystemGuid.Control_Type_Weight)
            {
                metricValue = ObservationFormatter.GetWeight(metric, withUnit, measurement ?? 0);
                if (returnBothEnglishMetric && !string.IsNullOrEmpty(metricValue))
                {
                    metricValue = $"{metricValue} ({ObservationFormatter.GetWeight(!metric, withUnit, measurement ?? 0)})";
                }
            }
            else if (observation.ControlTypeUid == SystemGuid.Control_Type_Temperature)
            {
                metricValue = ObservationFormatter.GetTemperature(metric, withUnit, measurement ?? 0);
                if (returnBothEnglishMetric && !string.IsNullOrEmpty(metricValue))
                {
                    metricValue = $"{metricValue} ({ObservationFormatter.GetTemperature(!metric, withUnit, measurement ?? 0)})";
                }
            }
            else if (observation.ControlTypeUid == SystemGuid.Control_Type_SpO2)
            {
                metricValue = ObservationFormatter.GetSpO2(withUnit, measurement ?? 0);
            }
            else if (observation.ControlTypeUid == SystemGuid.Control_Type_Respiratory_Rate)
            {
                metricValue = ObservationFormatter.GetRespiratoryRate(withUnit, measurement ?? 0);
            }
            else if (measurement != null)
            {
                // The generic types and BMI are only reached when a measurement exists; without
                // one, control drops to the free-text GoalValue branch below.
                if (observation.ControlTypeUid == SystemGuid.Control_Type_Generic_Length)
                {
                    metricValue = ObservationFormatter.GetCentimeter(metric, withUnit, (double)measurement);
                    if (returnBothEnglishMetric && !string.IsNullOrEmpty(metricValue))
                    {
                        metricValue = $"{metricValue} ({ObservationFormatter.GetCentimeter(!metric, withUnit, (double)measurement)})";
                    }
                }
                else if (observation.ControlTypeUid == SystemGuid.Control_Type_Generic_Kilogram)
                {
                    metricValue = ObservationFormatter.GetKilogram(metric, withUnit, (double)measurement);
                    if (returnBothEnglishMetric && !string.IsNullOrEmpty(metricValue))
                    {
                        metricValue = $"{metricValue} ({ObservationFormatter.GetKilogram(!metric, withUnit, (double)measurement)})";
                    }
                }
                else if (observation.ControlTypeUid == SystemGuid.Control_Type_Generic_Number)
                {
                    metricValue = ObservationFormatter.RemoveTrailingZeros($"{measurement}");
                }
                else if (observation.ControlTypeUid == SystemGuid.Vital_BMI)
                {
                    // A non-zero BMI is shown with at most three decimals, and trailing zeros are
                    // trimmed, so 24.5 prints as "24.5". A zero measurement falls back to parsing
                    // GoalValue, and an unparsable or zero GoalValue leaves the result empty.
                    if (measurement != 0)
                    {
                        metricValue = ObservationFormatter.RemoveTrailingZeros($"{measurement:####.###}");
                    }
                    else if (!string.IsNullOrEmpty(value.GoalValue))
                    {
                        double validValue;
                        if (double.TryParse(value.GoalValue, out validValue) && validValue != 0)
                        {
                            metricValue = ObservationFormatter.RemoveTrailingZeros($"{validValue:####.###}");
                        }
                    }
                }
                else
                {
                    metricValue = ObservationFormatter.RemoveTrailingZeros($"{measurement}");
                }
            }
            else if (!string.IsNullOrEmpty(value.GoalValue))
            {
                // With no measurement and no vital-sign type, the goal's free-text value is used
                // exactly as stored.
                metricValue = value.GoalValue;
            }
            return metricValue;
        }

        private string GetBloodPressure(bool withUnit, GoalObservationValueDto obsValue)
        {
            // The "#####" pattern rounds each side to a whole number, so 120.4 and 80 give "120/80
            // mmHg". A null side is left empty, so a missing diastolic value gives "120/ mmHg".
            string result = obsValue.Value1?.ToString("#####") + "/" + obsValue.Value2?.ToString("#####");
            if (withUnit)
            {
                result += " mmHg";
            }
            return result;
        }

        /// <summary>
        /// A null date returns defaultVal, which every caller here leaves as the empty string;
        /// otherwise the date is written with DATE_FORMAT.
        /// </summary>
        private static string FormatDate(DateTime? date, string defaultVal = "")
        {
            return !date.HasValue ? defaultVal : date.Value.ToString(DATE_FORMAT);
        }
        #endregion

        /// <summary>
        /// Writes one element whose DynamicId attribute holds the grouping and display list joined
        /// by CreateCareplanSummaryDynamicId, with the built summary text as its value.
        /// </summary>
        public void FormatCarePlanSummary(string elementName, List<CareplanSummaryDxPlanDto> dxPlans, KeyValuePair<string, (string GroupingValue, List<string> DisplayItems)> requestedValues)
        {
            var attr = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(DynamicId, CreateCareplanSummaryDynamicId(requestedValues.Value.GroupingValue, requestedValues.Value.DisplayItems)) };

            var elementValue = FormatCarePlanSummaryText(_careplanFormatterDtoList, dxPlans, requestedValues);

            FormatElementWithAttributes(elementName, elementValue, attr, true);
        }

        protected string FormatCarePlanSummaryText(List<PatientCarePlanFormatterDto> careplans, List<CareplanSummaryDxPlanDto> dxPlans, KeyValuePair<string, (string GroupingValue, List<string> DisplayItems)> requestedValues)
        {
            List<DynamicGroupList> careplanData = null;
            var groupingValue = requestedValues.Value.GroupingValue;
            // Only the two grouping names are matched. Each builds one DynamicGroupList per care
            // plan or per distinct diagnosis, and both read the same paired list and diagnosis
            // plans.
            if (groupingValue == GetEnumDisplayName(CareplanSummaryGroupingItems.CareplanNames))
            {
                careplanData = MapCareplanToCareplanDynamicGroupList(careplans, dxPlans);

            }

            else if (groupingValue == GetEnumDisplayName(CareplanSummaryGroupingItems.Diagnoses))
            {
                careplanData = MapCareplanToDiagnosisDynamicGroupList(careplans, dxPlans);
            }

            return FormatCareplanSummaryText(careplanData, requestedValues);
        }

        /// <summary>
        /// For each top-level group, this writes its bold underlined name, then each requested
        /// display item that has values. A plan "Asthma" with Goals A and B, with Goals requested,
        /// gives the header, "&lt;newline/&gt;  " plus the bold "Goals:", and then "
        /// A&lt;newline/&gt;  B".
        /// </summary>
        protected string FormatCareplanSummaryText(List<DynamicGroupList> careplanData, KeyValuePair<string, (string GroupingValue, List<string> DisplayItems)> requestedValue)
        {
            var result = string.Empty;

            careplanData.ForEach(topLevelGroup =>
            {
                var sectionHeader = topLevelGroup.Name;
                // The first header has no leading blank lines, and later headers are separated
                // from the text before them by two newlines.
                if (string.IsNullOrEmpty(result))
                {
                    result = Underline(Bold(sectionHeader)) ?? "";
                }
                else
                {
                    result += "<newline/><newline/>" + Underline(Bold(sectionHeader));
                }
                // Output order follows the request's display list, not the order in which the Map
                // methods built their groups.
                requestedValue.Value.DisplayItems.ForEach(displayItem => // Display Item = Concern, Goal, etc.
                {
                    var displayItemObject = topLevelGroup.Groups.FirstOrDefault(x => x.Name == displayItem);

                    // The return only ends this lambda call, so a display item that is missing
                    // from this grouping or has no values is skipped while the other items still
                    // print.
                    if (displayItemObject == null || !displayItemObject.Values.Any())
                    {
                        return;
                    }

                    var displayItemHeader = displayItemObject.Name;
                    // Values share one indented line each, and the leading two spaces match the
                    // indent written before the first value.
                    var displayItemValue = string.Join("<newline/>  ", displayItemObject.Values);

                    result += $"<newline/>  {Bold(displayItemHeader + ":")}<newline/>  {displayItemValue}";
                });
            });

            return result;
        }
        /// <summary>
        /// Collects the diagnoses linked to any concern in any care plan, keeping one entry per
        /// PatientProblemDiagnosisHistoryUid, and builds one group list per diagnosis in that
        /// order.
        /// </summary>
        protected List<DynamicGroupList> MapCareplanToDiagnosisDynamicGroupList(List<PatientCarePlanFormatterDto> careplans, List<CareplanSummaryDxPlanDto> dxPlans)
        {
            var diagnoses = DistinctBy(careplans
                .SelectMany(x => x.careplanDto.HealthConcerns
                    .SelectMany(hc => hc.RelatedPatientProblemDiagnoses)
                )
                .ToList(), x => x.PatientProblemDiagnosisHistoryUid).ToList();

            return diagnoses.Select(dx => MapCareplanToDiagnosisDynamicGroupList(careplans, dxPlans, dx)).ToList();
        }

        protected DynamicGroupList MapCareplanToDiagnosisDynamicGroupList(List<PatientCarePlanFormatterDto> careplans, List<CareplanSummaryDxPlanDto> dxPlans, PatientProblemDiagnosisItemDto dx)
        {
            // A care plan is related when at least one of its concerns links to this diagnosis by
            // history uid. All the lists below are drawn only from these related plans.
            var relatedCareplans = careplans
                .Where(x => x.careplanDto.HealthConcerns
                    .Any(hc => hc.RelatedPatientProblemDiagnoses
                        .Any(rppd => rppd.PatientProblemDiagnosisHistoryUid == dx.PatientProblemDiagnosisHistoryUid)
                    )
                ).ToList();
            List<string> mappedDxPlan = MapDxToCareplan(relatedCareplans, dx);

            // The groups are Concerns, CareplanNames, Goals, Outcomes, Interventions and Plans;
            // there is no Diagnoses group here. The Type strings are not read by
            // FormatCareplanSummaryText, which matches on Name alone.
            return new DynamicGroupList
            {
                Name = FormatCareplanDxName(dx),
                Groups = new List<DynamicGroup>
                {
                    new DynamicGroup {
                        Type = "List",
                        Name = GetEnumDisplayName(CareplanSummaryDisplayItems.Concerns),
                        Values = MapDxToConcern(relatedCareplans, dx)
                    },
                    new DynamicGroup
                    {
                        Type = "List",
                        Name = GetEnumDisplayName(CareplanSummaryDisplayItems.CareplanNames),
                        Values = mappedDxPlan,  
                    },
                    new DynamicGroup {
                        Type = "List",
                        Name = GetEnumDisplayName(CareplanSummaryDisplayItems.Goals),
                        Values = MapDxToGoal(relatedCareplans, dx)
                    },
                    new DynamicGroup {
                        Type = "List",
                        Name = GetEnumDisplayName(CareplanSummaryDisplayItems.Outcomes),
                        Values = MapDxToOutcome(relatedCareplans, dx)
                    },
                    new DynamicGroup {
                        Type = "List",
                        Name = GetEnumDisplayName(CareplanSummaryDisplayItems.Interventions),
                        Values = MapDxToIntervention(relatedCareplans, dx)
                    },
                    new DynamicGroup{
                        Type = "string",
                        Name = GetEnumDisplayName(CareplanSummaryDisplayItems.Plans),
                        Values = new List<string> { MapCareplanDxPlan(dx, dxPlans) }.Where(x => !string.IsNullOrEmpty(x)).ToList()
                    }
                }
            };
        }

        /// <summary>
        /// Prefers the Code10 code over Code9 and trims the name. Code10 "X1" with name " Foo "
        /// gives "(X1) Foo", and with no codes just "Foo".
        /// </summary>
        protected string FormatCareplanDxName(PatientProblemDiagnosisItemDto dx)
        {
            var code = "";
            if (!String.IsNullOrEmpty(dx.Code10))
                code = "(" + dx.Code10 + ") ";
            else if (!String.IsNullOrEmpty(dx.Code9))
                code = "(" + dx.Code9 + ") ";
            var dxName = code + dx.Name.Trim();
            return dxName;
        }

        protected List<DynamicGroupList> MapCareplanToCareplanDynamicGroupList(List<PatientCarePlanFormatterDto> careplans, List<CareplanSummaryDxPlanDto> dxPlans)
        {
            return careplans.Select(x => MapCareplanToCareplanDynamicGroupList(x, dxPlans)).ToList();
        }

        /// <summary>
        /// Builds one group list named after the care plan, with Concerns, Diagnoses, Goals,
        /// Outcomes, Interventions and Plans; there is no CareplanNames group here.
        /// </summary>
        protected DynamicGroupList MapCareplanToCareplanDynamicGroupList(PatientCarePlanFormatterDto careplanFormatterDto, List<CareplanSummaryDxPlanDto> dxPlans)
        {
            var dynamicList = new DynamicGroupList
            {
                Name = careplanFormatterDto.careplanItemDto.Name,
                Groups = new List<DynamicGroup>
                {
                    new DynamicGroup {
                        Type = "List",
                        Name = GetEnumDisplayName(CareplanSummaryDisplayItems.Concerns),
                        Values = careplanFormatterDto.careplanDto.HealthConcerns.Select(MapCareplanHcToConcern).ToList()
                    },
                    new DynamicGroup {
                        Type = "List",
                        Name = GetEnumDisplayName(CareplanSummaryDisplayItems.Diagnoses),
                        Values = careplanFormatterDto.careplanDto.HealthConcerns.SelectMany(MapCareplanHcToDiagnosis).ToList()
                    },
                    new DynamicGroup {
                        Type = "List",
                        Name = GetEnumDisplayName(CareplanSummaryDisplayItems.Goals),
                        Values = careplanFormatterDto.careplanDto.Goals.Select(MapCareplanGoalToGoal).ToList()
                    },
                    new DynamicGroup {
                        Type = "List",
                        Name = GetEnumDisplayName(CareplanSummaryDisplayItems.Outcomes),
                        Values = careplanFormatterDto.careplanDto.Goals.SelectMany(MapCareplanGoalToOutcome).ToList()
                    },
                    new DynamicGroup {
                        Type = "List",
                        Name = GetEnumDisplayName(CareplanSummaryDisplayItems.Interventions),
                        Values = careplanFormatterDto.careplanDto.Interventions.Select(MapCareplanInterventionToIntervention).ToList()
                    },
                    new DynamicGroup{
                        Type = "List",
                        Name = GetEnumDisplayName(CareplanSummaryDisplayItems.Plans),
                        Values = careplanFormatterDto.careplanDto.HealthConcerns.SelectMany(x => MapCareplanPlan(x, dxPlans)).ToList()
                    }
                }
            };
            return dynamicList;
        }

        /// <summary>
        /// Looks up a plan text for each diagnosis linked to the concern and drops the empty
        /// results, so diagnoses without a matching plan add nothing.
        /// </summary>
        protected List<string> MapCareplanPlan(HealthConcernDto hc, List<CareplanSummaryDxPlanDto> dxPlans)
        {
            List<string> diagnosticPlans = new();
            diagnosticPlans = hc.RelatedPatientProblemDiagnoses.Select((PatientProblemDiagnosisItemDto ppdh) => MapCareplanDxPlan(ppdh, dxPlans)).Where(x=>!string.IsNullOrEmpty(x)).ToList();
            return diagnosticPlans;
        }

        protected string MapCareplanDxPlan(PatientProblemDiagnosisItemDto ppdDto, List<CareplanSummaryDxPlanDto> dxPlans)
        {
            // Matches a diagnosis plan by the diagnosis GroupingUid, not by its history uid, and
            // takes the first match, trimmed. No match, or null text, gives an empty string.
            return dxPlans.FirstOrDefault(x => x.PPDHGroupingId == ppdDto.GroupingUid)?.Text?.Trim() ?? string.Empty;
        }
        protected string MapCareplanHcToConcern(HealthConcernDto hc)
        {
            var concern = hc?.Concern?.Trim() ?? string.Empty;
            return concern;
        }

        protected string MapCareplanInterventionToIntervention(InterventionDto intervention)
        {
            var intervetionName = intervention?.Description?.Trim() ?? string.Empty;
            return intervetionName;
        }

        protected string MapCareplanGoalToGoal(GoalDto goal)
        {
            var goalName = goal?.Name?.Trim() ?? string.Empty;
            return goalName;
        }

        /// <summary>
        /// Every review comment becomes an outcome, trimmed. Null comments become empty strings and
        /// stay in the list, while null Reviews gives an empty list.
        /// </summary>
        protected List<string> MapCareplanGoalToOutcome(GoalDto goal)
        {
            return goal.Reviews?.Select(x => x.Comments?.Trim() ?? string.Empty).ToList() ?? new List<string>();
        }

        /// <summary>
        /// Each linked diagnosis is named through FormatCareplanDxName, so the same code-and-name
        /// format is used in both grouping modes.
        /// </summary>
        protected List<string> MapCareplanHcToDiagnosis(HealthConcernDto hc)
        {
            var diagnoses = hc.RelatedPatientProblemDiagnoses?.Select(FormatCareplanDxName).ToList();
            return diagnoses;
        }
        /// <summary>
        /// Concern texts, trimmed, for the related plans' concerns linked to this diagnosis, in
        /// plan order and then concern order.
        /// </summary>
        protected List<string> MapDxToConcern(List<PatientCarePlanFormatterDto> relatedCareplans, PatientProblemDiagnosisItemDto dx)
        {
            var concerns = GetRelatedHealthConcerns(relatedCareplans, dx)
                .Select(x => x.Concern?.Trim() ?? string.Empty)
                .ToList();
            
            return concerns;
        }


        /// <summary>
        /// Names of the goals reached through this diagnosis's concerns, trimmed, with null names
        /// turned into empty strings.
        /// </summary>
        protected List<string> MapDxToGoal(List<PatientCarePlanFormatterDto> relatedCareplans, PatientProblemDiagnosisItemDto dx)
        {
            var goals = GetRelatedGoals(relatedCareplans, dx)
                .Select(x => x.Name?.Trim() ?? string.Empty)
                .ToList();

            return goals;
        }

        /// <summary>
        /// Review comments of the diagnosis-linked goals, flattened in goal order and then review
        /// order, with null comments turned into empty strings.
        /// </summary>
        protected List<string> MapDxToOutcome(List<PatientCarePlanFormatterDto> relatedCareplans, PatientProblemDiagnosisItemDto dx)
        {
            var outcomes = GetRelatedGoals(relatedCareplans, dx)
                .SelectMany(x => x.Reviews
                    .Select(review => review.Comments?.Trim() ?? string.Empty)
                ).ToList();

            return outcomes;
        }

        /// <summary>
        /// One trimmed name per related care plan, in the order the plans were supplied.
        /// </summary>
        protected List<string> MapDxToCareplan(List<PatientCarePlanFormatterDto> relatedCareplans, PatientProblemDiagnosisItemDto dx)
        {
            var careplans = relatedCareplans
                .Select(x => x.careplanItemDto.Name?.Trim() ?? string.Empty)
                .ToList();

            return careplans;
        }

        /// <summary>
        /// Descriptions of the interventions reached through the diagnosis's goals, trimmed, with
        /// null descriptions turned into empty strings.
        /// </summary>
        protected List<string> MapDxToIntervention(List<PatientCarePlanFormatterDto> relatedCareplans, PatientProblemDiagnosisItemDto dx)
        {
            var interventions = GetRelatedInterventions(relatedCareplans, dx)
                .Select(x => x.Description?.Trim() ?? string.Empty)
                .ToList();
      
            return interventions;
        }


        /// <summary>
        /// Keeps only the concerns whose linked diagnoses include this diagnosis's history uid;
        /// other concerns in the same related plans are dropped.
        /// </summary>
        protected List<HealthConcernDto> GetRelatedHealthConcerns(List<PatientCarePlanFormatterDto> relatedCareplans, PatientProblemDiagnosisItemDto dx)
        {
            var relatedToDx = relatedCareplans
                .SelectMany(x => x.careplanDto.HealthConcerns
                    .Where(hc => hc.RelatedPatientProblemDiagnoses
                        .Any(rppd => rppd.PatientProblemDiagnosisHistoryUid == dx.PatientProblemDiagnosisHistoryUid)
                    )
                ).ToList();

            return relatedToDx;
        }

        /// <summary>
        /// A goal belongs to the diagnosis when one of its RelatedHealthConcernGroupingUids equals
        /// the GroupingUid of a diagnosis-linked concern. The match spans all related plans, not
        /// only the plan that owns the concern.
        /// </summary>
        protected List<GoalDto> GetRelatedGoals(List<PatientCarePlanFormatterDto> relatedCareplans, PatientProblemDiagnosisItemDto dx)
        {
            var dxHealthConcerns = GetRelatedHealthConcerns(relatedCareplans, dx);
            var relatedGoals = relatedCareplans
                .SelectMany(x => x.careplanDto.Goals
                    .Where(goal => goal.RelatedHealthConcernGroupingUids
                        .Any(rhc => dxHealthConcerns.Any(dxhc => dxhc.GroupingUid == rhc)
                            )
                        )
                    ).ToList();

            return relatedGoals;
        }

        protected List<InterventionDto> GetRelatedInterventions(List<PatientCarePlanFormatterDto> relatedCareplans, PatientProblemDiagnosisItemDto dx)
        {
            var relatedGoals = GetRelatedGoals(relatedCareplans, dx);
            // Continues the chain from diagnosis to concern to goal to intervention: an
            // intervention belongs when one of its RelatedGoalGroupingUids equals the GroupingUid
            // of a diagnosis-linked goal.
            var relatedInterventions = relatedCareplans.SelectMany(x => x.careplanDto.Interventions.Where(intervention => intervention.RelatedGoalGroupingUids.Any(relatedGoal => relatedGoals.Any(goal => goal.GroupingUid == relatedGoal)))).ToList();

            return relatedInterventions;
        }
        #endregion

        #region Careplan Last Revised Date
        /// <summary>
        /// The caller supplies the name and date pairs; this formatter's care plan list is not
        /// consulted.
        /// </summary>
        public void FormatCarePlanLastRevisedDate(string elementName, List<(string GroupingValue, DateTime DateValue)> lastRevisedDates)
        {           
            FormatGroupedDateNodes(elementName, lastRevisedDates);
        }
        #endregion

        #region Careplan Created Date
        public void FormatCarePlanCreatedDate(string elementName, DateTime? visitDate, Guid visitUid)
        {            
            // A plan is kept when its CreatedDate is on or before the visit date, or when it was
            // created in this visit. A null on either side counts as the maximum date, so a null
            // visit date keeps every plan. The written date comes from CreatedDateTime, with the
            // minimum date when it is null.
            FormatGroupedDateNodes(elementName, _careplanFormatterDtoList
                .Where(x => (x.careplanItemDto.CreatedDate ?? DateTime.MaxValue) <= (visitDate ?? DateTime.MaxValue)
                    || x.careplanItemDto.VisitId == visitUid)
                .Select(x => (x.careplanItemDto.Name, x.careplanItemDto.CreatedDateTime ?? DateTime.MinValue)).ToList());
        }
        #endregion
    }
}
