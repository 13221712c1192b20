using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// What the chart shows of a patient's pregnancy: the open obstetric case, its estimated delivery date (the
    /// case's "Estimated Delivery Date" module: the final EDD, else the initial one, else 280 days after the LMP),
    /// the gestational age today from that date, and the counts of the pregnancy history (gravida, para, ...).
    /// </summary>
    public class PregnancyUtils
    {
        public const string EstimatedDeliveryDateModule = "Estimated Delivery Date";
        private const int TermDays = 280;

        /// <summary>The pregnancy-history questions whose answers are counted, with their labels.</summary>
        private static readonly KeyValuePair<Guid, string>[] HistoryCountQuestions =
        {
            new KeyValuePair<Guid, string>(new Guid("078DC26E-5AC4-4901-A7B9-CF310B9610EB"), "Gravida"),
            new KeyValuePair<Guid, string>(new Guid("06A4FACD-95DC-49B7-818C-281B2F77ED9B"), "Para"),
            new KeyValuePair<Guid, string>(new Guid("AB32756C-9EE9-446D-885C-5F9AF8953907"), "Full Term"),
            new KeyValuePair<Guid, string>(new Guid("D0A9A7EC-304D-4EE4-B7CE-E83B515B7162"), "Premature"),
            new KeyValuePair<Guid, string>(new Guid("7763187F-B484-4159-8FEC-CB9A66D783C1"), "TAB"),
            new KeyValuePair<Guid, string>(new Guid("046DF942-479F-4378-9760-A05829C5C5B0"), "Miscarriage"),
            new KeyValuePair<Guid, string>(new Guid("8DCF1FB1-CDFC-4D88-B40B-EC7B1967A5A1"), "Ectopic"),
            new KeyValuePair<Guid, string>(new Guid("B95949D7-0E15-4801-92C4-9A4FA25C0831"), "Multiple Births"),
            new KeyValuePair<Guid, string>(new Guid("1E6D28EE-F593-4551-A76C-A9BD8BD819A9"), "Living")
        };

        /// <summary>The patient's open obstetric case (no end date), the latest started; null when there is none.</summary>
        public PatientCase GetLatestPregnancyCase(ObjectContext objectContext, Guid patientUid)
        {
            return new PatientCaseFactory(objectContext).Find("PatientUid = {0} AND CaseTypeUid = {1}", patientUid, SystemGuid.OBCaseTypeUid)
                .Where(c => c.IsDBNullValue("EndDate"))
                .OrderByDescending(c => c.IsDBNullValue("StartDate") ? DateTime.MinValue : c.StartDate)
                .FirstOrDefault();
        }

        /// <summary>"EDD: date" of the open case, "EDD: Unknown" when there is none.</summary>
        public string GetPregnancyEDDDate(ObjectContext objectContext, Guid patientUid)
        {
            DateTime? edd = GetEDD(objectContext, patientUid);
            return "EDD: " + (edd.HasValue ? edd.Value.ToShortDateString() : "Unknown");
        }

        /// <summary>"GA: 12w 3d" today, counted back from the EDD; "GA: Unknown" without one.</summary>
        public string GetGA(ObjectContext objectContext, Guid patientUid)
        {
            DateTime? edd = GetEDD(objectContext, patientUid);
            if (!edd.HasValue)
            {
                return "GA: Unknown";
            }
            int days = TermDays - (int)(edd.Value.Date - DateTime.Today).TotalDays;
            return days < 0 ? "GA: Unknown" : string.Format("GA: {0}w {1}d", days / 7, days % 7);
        }

        /// <summary>The latest answer of each counted pregnancy-history question, "Gravida 2, Para 1, ..."; empty without answers.</summary>
        public string GetPregnancyHxItemsCounts(ObjectContext objectContext, Guid patientUid)
        {
            var answers = new ObjectFactoryView<ViewPatientHistory>(objectContext)
                .Find("PatientUid = {0} AND HistoryGroupUid = {1}", patientUid, SystemGuid.HistoryGroupPregnancyHistory)
                .Where(a => !string.IsNullOrWhiteSpace(a.AnswerName))
                .ToList();
            var counts = new List<string>();
            foreach (var question in HistoryCountQuestions)
            {
                ViewPatientHistory latest = answers.Where(a => a.QuestionUid == question.Key)
                    .OrderByDescending(a => a.OriginCreateTimeNull ?? DateTime.MinValue)
                    .FirstOrDefault();
                if (latest != null)
                {
                    counts.Add(question.Value + " " + latest.AnswerName.Trim());
                }
            }
            return string.Join(", ", counts);
        }

        /// <summary>The open case's EDD: final, else initial, else the LMP's date plus 280 days; null when none is set.</summary>
        public DateTime? GetEDD(ObjectContext objectContext, Guid patientUid)
        {
            PatientCase pregnancyCase = GetLatestPregnancyCase(objectContext, patientUid);
            PatientCaseModuleData module = pregnancyCase == null ? null
                : new PatientCaseModuleDataFactory(objectContext).FindFirst("PatientCaseUid = {0} AND Name = {1}", pregnancyCase.PatientCaseUid, EstimatedDeliveryDateModule);
            if (module == null || string.IsNullOrEmpty(module.ModuleData))
            {
                return null;
            }
            var document = new XmlDocument();
            document.LoadXml(module.ModuleData);
            DateTime? lmp = ControlDate(document, "findDateBoxLMP");
            return ControlDate(document, "prmTextBoxFinalEDD") ?? ControlDate(document, "prmTextBoxInitialEDD") ?? (lmp.HasValue ? lmp.Value.AddDays(TermDays) : (DateTime?)null);
        }

        private static DateTime? ControlDate(XmlDocument document, string name)
        {
            var control = document.SelectSingleNode("//Control[@Name='" + name + "']") as XmlElement;
            DateTime date;
            return control != null && DateTime.TryParse(control.GetAttribute("Value"), out date) ? date : (DateTime?)null;
        }
    }
}
