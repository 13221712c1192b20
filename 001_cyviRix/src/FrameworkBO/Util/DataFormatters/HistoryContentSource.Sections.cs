/*
 * Fills history text fields from patient data held in the class's fields. Each section writes
 * through FormatElementList or _historyFormatter under its FieldNames name. Every section returns
 * early and writes nothing when its data is null, and all but the problem lists first check that
 * the document needs them. When data exists but nothing qualifies, an empty list is still written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Util.DataFormatters
{
    /// <summary>
    /// The problem list, health maintenance, vitals flow and immunization sections of the history content source.
    /// </summary>
    public partial class HistoryContentSource
    {
        /// <summary>
        /// ActiveProblems lists the problems that are neither deleted nor of an inactive status, ProblemHistory every
        /// problem with its status; within a visit, the BeforeVisit fields list the same without the problems that visit
        /// recorded.
        /// </summary>
        private void FormatPatientProblems()
        {
            if (problemList == null)
            {
                return;
            }
            // OfType drops nulls and items of other types. Deleted and restricted problems are
            // removed before both lists are built, so neither list shows them.
            var problems = problemList.Cast<object>().OfType<PatientProblemDiagnosisHistory>()
                .Where(p => !p.IsDelete && !IsRestrictedPatientDXHistoryUid(p.PK))
                .ToList();

            FormatProblemLists(problems, FieldNames.ActiveProblems, FieldNames.ProblemHistory);
            if (withinVisit)
            {
                // Problems recorded at the current visit are dropped by VisitUid, leaving the two
                // lists as they stood before that visit.
                FormatProblemLists(problems.Where(p => p.VisitUid != withinVisitUid).ToList(),
                    FieldNames.ActiveProblemsBeforeVisit, FieldNames.ProblemHistoryBeforeVisit);
            }
        }

        private void FormatProblemLists(List<PatientProblemDiagnosisHistory> problems, FieldNames activeField, FieldNames historyField)
        {
            FormatElementList(activeField.ToString(), problems.Where(IsActiveProblem).Select(ProblemName).ToList());
            // Every kept problem appears in the history, active or not. With name Asthma, code J45
            // and status Resolved, the line reads "Asthma (J45) - Resolved".
            FormatElementList(historyField.ToString(), problems
                .Select(p => p.ProblemStatus == null ? ProblemName(p) : ProblemName(p) + " - " + p.ProblemStatus.Name)
                .ToList());
        }

        private static bool IsActiveProblem(PatientProblemDiagnosisHistory problem)
        {
            // A problem with no status counts as active unless its own Inactive flag is set.
            return !problem.Inactive && (problem.ProblemStatus == null || problem.ProblemStatus.ActiveStatus);
        }

        private static string ProblemName(PatientProblemDiagnosisHistory problem)
        {
            // The name falls back to the disease name. If both are missing the result is null, or
            // " (code)" when a code exists, because concatenation treats null as empty.
            string name = !string.IsNullOrEmpty(problem.Name) ? problem.Name : problem.Disease?.Name;
            return string.IsNullOrEmpty(problem.Code) ? name : name + " (" + problem.Code + ")";
        }

        /// <summary>HealthMaintenanceRules lists the patient's active rules with their due dates, due ones marked.</summary>
        private void GetHealthMaintenanceInfo()
        {
            if (!NeedsHealthMaintenanceInfo() || hmRules == null)
            {
                return;
            }
            // Inactive rules and rules without an HMRule are skipped. An unset due date
            // (DateTime.MinValue) leaves the date blank, so lines read "Name: " or "Name: <date>
            // (due)".
            FormatElementList(FieldNames.HealthMaintenanceRules.ToString(), hmRules
                .Where(rule => !rule.Inactive && rule.HMRule != null)
                .Select(rule => rule.HMRule.Name + ": " + (rule.DueDate == DateTime.MinValue ? string.Empty : rule.DueDate.ToShortDateString()) + (rule.IsDue ? " (due)" : string.Empty))
                .ToList());
        }

        /// <summary>VitalsFlow lists each vitals order by its date, then its values with their units.</summary>
        private void GetVitalsInfo()
        {
            if (!NeedsVitalsInfo() || ooVitals == null)
            {
                return;
            }
            var lines = new List<string>();
            // Newest order first. An order whose values are all blank adds no line.
            foreach (ObservationOrder order in ooVitals.OrderByDescending(o => o.PerformDate))
            {
                // Each value uses the observation item's name when present, else its own, plus
                // units after a space, giving lines such as "<date> Pulse: 72, Weight: 70 kg".
                var values = order.ObservationValueObservationOrder
                    .Where(v => !string.IsNullOrEmpty(v.ObservationValue))
                    .Select(v => (v.ObservationItem != null ? v.ObservationItem.Name : v.Name) + ": " + v.ObservationValue + (string.IsNullOrEmpty(v.MeasurementUnits) ? string.Empty : " " + v.MeasurementUnits))
                    .ToList();
                if (values.Count > 0)
                {
                    lines.Add(order.PerformDate.ToShortDateString() + " " + string.Join(", ", values));
                }
            }
            FormatElementList(FieldNames.VitalsFlow.ToString(), lines);
        }

        /// <summary>ImmunizationHistory: every immunization not deleted, as a table and a list.</summary>
        private void GetImmunizationHistory()
        {
            if (!NeedsImmunizationHistory() || immunizationList == null)
            {
                return;
            }
            // Oldest first, the reverse of the vitals order. One sorted list feeds both the table
            // rows and the short list, so the two stay aligned.
            var immunizations = immunizationList.Where(i => !i.IsDelete).OrderBy(i => i.AdministeredDateTime).ToList();
            _historyFormatter.FormatImmunizationHistory(FieldNames.ImmunizationHistory.ToString(),
                immunizations.Select(i => (i.VaccineName, i.TypeofVaccineName, ShortDate(i.AdministeredDateTime), i.VaccineLotNo, ShortDate(i.ExpirationDate), i.VaccineDose, i.Notes)).ToList(),
                immunizations.Select(i => i.VaccineName + " " + ShortDate(i.AdministeredDateTime)).ToList());
        }

        /// <summary>VaccineAdministeredDetail: the immunizations given here (recorded with a visit procedure).</summary>
        private void GetNonHistoricalImmunizationHistory()
        {
            if (!NeedsVaccineAdministeredDetail() || immunizationList == null)
            {
                return;
            }
            var administered = immunizationList.Where(i => !i.IsDelete && i.VisitProcedureUid != Guid.Empty).OrderBy(i => i.AdministeredDateTime).ToList();
            // A missing VIS date or manufacturer becomes an empty cell rather than an error,
            // through ShortDate and the ?. on VaccineMfr.
            _historyFormatter.FormatVaccineAdministeredDetail(FieldNames.VaccineAdministeredDetail.ToString(),
                administered.Select(i => (i.VaccineName, i.TypeofVaccineName, ShortDate(i.AdministeredDateTime), i.VaccineSiteName, i.VaccineDose, i.VaccineLotNo, i.VaccineMfr?.Name, ShortDate(i.DateVISGiven ?? DateTime.MinValue), i.Initials)).ToList(),
                administered.Select(i => i.VaccineName + " " + ShortDate(i.AdministeredDateTime)).ToList());
        }

        private static string ShortDate(DateTime? date)
        {
            // Null and DateTime.MinValue both render as an empty string, so unset dates never
            // print as the minimum date.
            return !date.HasValue || date.Value == DateTime.MinValue ? string.Empty : date.Value.ToShortDateString();
        }
    }
}
