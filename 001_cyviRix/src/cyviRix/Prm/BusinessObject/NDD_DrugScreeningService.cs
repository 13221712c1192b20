/*
 * PerformDrugScreening checks the parameters in a fixed order and returns early, with an Error or
 * a flag, when nothing can be screened. Otherwise it collects the user-defined drugs and allergies
 * if asked, and decides which tests have enough input. Only then does it ask for the database
 * version and run one Fetch per chosen test, all sharing one drug XML. Everything lands on a
 * single NDD_DrugScreeningResults, which GetFDBVersionInformation reads the version back from.
 * Text escapes the report sentences built by the row classes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using AppService.Core.Models.Medication;
using cyviRix.FrameworkBO.Util.RxFDB;
using Neo.Core;
using Store = cyviRix.Prm.BusinessObject.DataAccessLayer.DrugScreening;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// Screens a new drug (or the current list) against the patient's drugs, allergies, conditions and life stage,
    /// for the tests the parameters select. What the parameters hold decides whether there is anything to screen and
    /// which drugs and allergies are user defined (the drug database doesn't know them, so they are only listed);
    /// the findings themselves come from the drug database, one procedure per test.
    /// </summary>
    public class NDD_DrugScreeningService
    {
        /// <summary>
        /// Only these flags count as tests; the Warn options are outside the mask. A request with
        /// only WarnUserDefinedDrug, WarnCustomDrugAllergy or WarnFDBExpired set therefore ends
        /// with NoOptionsSelected.
        /// </summary>
        const DrugScreeningOption Tests = DrugScreeningOption.Interaction | DrugScreeningOption.Pregnancy | DrugScreeningOption.Allergies
            | DrugScreeningOption.Lactation | DrugScreeningOption.DuplicateTherapy | DrugScreeningOption.DuplicateIngredient
            | DrugScreeningOption.Pediatric | DrugScreeningOption.Geriatric | DrugScreeningOption.MedicalCondition;

        public NDD_DrugScreeningResults PerformDrugScreening(ObjectContext objectContext, DrugScreeningParameters parameters)
        {
            var results = new NDD_DrugScreeningResults();
            var options = parameters.DrugScreeningOption;
            if ((options & Tests) == 0)
            {
                results.Error = DrugScreeningError.NoOptionsSelected;
                return results;
            }
            DrugItem newDrug = parameters.NewDrugItem;
            // A user-defined new drug stops everything: ProspectiveDrugIsUserDefined is set, with
            // no Error and no findings, even when the list holds other drugs.
            if (newDrug != null && newDrug.UserDefined != 0)
            {
                results.ProspectiveDrugIsUserDefined = true;
                return results;
            }
            // A null list counts as empty, and null or Inactive entries are dropped before any
            // count. A list of only inactive drugs with no new drug therefore gives
            // NoMedicationsToScreen.
            List<DrugItem> drugs = (parameters.DrugList ?? new List<DrugItem>()).Where(d => d != null && !d.Inactive).ToList();
            if (newDrug == null && drugs.Count == 0)
            {
                results.Error = DrugScreeningError.NoMedicationsToScreen;
                return results;
            }
            if (options.HasFlag(DrugScreeningOption.WarnUserDefinedDrug))
            {
                // Taken from the filtered list only; a user-defined new drug never gets this far
                // because of the earlier return.
                results.UserDefinedMedications = drugs.Where(d => d.UserDefined != 0).ToList();
            }
            List<DrugAllergyItem> allergies = parameters.AllergyList ?? new List<DrugAllergyItem>();
            if (options.HasFlag(DrugScreeningOption.WarnCustomDrugAllergy))
            {
                results.UserDefinedAllergies = allergies.Where(a => a.UserDefined != 0).ToList();
            }

            // total counts the list drugs the database can screen plus the new drug. For example,
            // two screened list drugs and a new drug give 3, while one list drug and no new drug
            // give 1. A total of 1 turns off interactions and both duplicate tests, which need two
            // drugs, but leaves the patient tests on.
            List<DrugItem> screened = drugs.Where(d => d.UserDefined == 0).ToList();
            int total = screened.Count + (newDrug != null ? 1 : 0);
            bool interactions = options.HasFlag(DrugScreeningOption.Interaction) && total > 1;
            bool duplicates = total > 1;
            List<DrugAllergyItem> fdbAllergies = allergies.Where(a => a.UserDefined == 0).ToList();
            // The allergy and condition tests also need at least one entry in their lists.
            // Pediatric needs AgeInDays above 0, and pregnancy, lactation and geriatric each need
            // their patient flag.
            bool allergy = options.HasFlag(DrugScreeningOption.Allergies) && fdbAllergies.Count > 0 && total > 0;
            List<DrugDiagnosisItem> diagnoses = parameters.DiagnosisList ?? new List<DrugDiagnosisItem>();
            bool conditions = options.HasFlag(DrugScreeningOption.MedicalCondition) && diagnoses.Count > 0 && total > 0;
            bool pregnancy = options.HasFlag(DrugScreeningOption.Pregnancy) && parameters.IsPregnant && total > 0;
            bool lactation = options.HasFlag(DrugScreeningOption.Lactation) && parameters.IsLactation && total > 0;
            bool pediatric = options.HasFlag(DrugScreeningOption.Pediatric) && parameters.AgeInDays > 0 && total > 0;
            bool geriatric = options.HasFlag(DrugScreeningOption.Geriatric) && parameters.IsGeriatic && total > 0;
            bool duplicateTherapy = options.HasFlag(DrugScreeningOption.DuplicateTherapy) && duplicates;
            bool duplicateIngredient = options.HasFlag(DrugScreeningOption.DuplicateIngredient) && duplicates;
            // When no test qualifies, the lists from the Warn options are still returned.
            // NothingToScreen is set only if both lists are empty or were not asked for, and
            // Version stays unset because the database is never called.
            if (!(interactions || allergy || conditions || pregnancy || lactation || pediatric || geriatric || duplicateTherapy || duplicateIngredient))
            {
                if ((results.UserDefinedMedications?.Count ?? 0) == 0 && (results.UserDefinedAllergies?.Count ?? 0) == 0)
                {
                    results.Error = DrugScreeningError.NothingToScreen;
                }
                return results;
            }

            // Fetched before any test runs, so every result that reaches the tests also carries
            // the database version.
            results.Version = NDD_VersionDisclaimer.GetVersion(objectContext, parameters.AllowNoOfDaysExpired, options.HasFlag(DrugScreeningOption.WarnFDBExpired));
            // Built once and passed to every procedure.
            string drugXml = DrugsXml(newDrug, screened);
            if (interactions)
                results.DrugToDrugInteractions = Store.Fetch<NDD_DrugToDrugInteraction>(objectContext, "NDD_DrugToDrugInteraction", "@DrugXml", drugXml, "@SeverityFilter", (int)parameters.InteractionSeverityFilter);
            if (duplicateTherapy)
                results.DuplicateTherapies = Store.Fetch<NDD_DuplicateTherapy>(objectContext, "NDD_DuplicateTherapy", "@DrugXml", drugXml);
            if (duplicateIngredient)
                results.DuplicateIngredients = Store.Fetch<NDD_DuplicateIngredient>(objectContext, "NDD_DuplicateIngredient", "@DrugXml", drugXml);
            // Only allergies that are not user defined go into the allergy XML; a null FDBIDType
            // or DrugName becomes an empty attribute.
            if (allergy)
                results.AllergyAlerts = Store.Fetch<NDD_AllergyAlert>(objectContext, "NDD_AllergyAlert", "@DrugXml", drugXml, "@AllergyXml",
                    new XElement("Allergies", fdbAllergies.Select(a => new XElement("Allergy", new XAttribute("FDBIDType", a.FDBIDType ?? string.Empty),
                        new XAttribute("HICSeqNo", a.FDB_HIC_SEQN), new XAttribute("Name", a.DrugName ?? string.Empty)))).ToString(), "@MatchOption", (int)parameters.AllergyMatchOption);
            // Each diagnosis carries both code attributes, and a null code is sent as an empty
            // string.
            if (conditions)
                results.DrugDiseaseContraindications = Store.Fetch<NDD_DrugDiseaseContraindications>(objectContext, "NDD_DrugDiseaseContraindications", "@DrugXml", drugXml, "@DiagnosisXml",
                    new XElement("Diagnoses", diagnoses.Select(d => new XElement("Diagnosis", new XAttribute("ICD9", d.ICD9Code ?? string.Empty),
                        new XAttribute("ICD10", d.ICD10Code ?? string.Empty)))).ToString(), "@SeverityFilter", (int)parameters.DDCMSeverityFilter);
            if (pregnancy)
                results.PregnancyPrecautions = Store.Fetch<NDD_PregnancyPrecautions>(objectContext, "NDD_PregnancyPrecautions", "@DrugXml", drugXml);
            if (lactation)
                results.LactationPrecautions = Store.Fetch<NDD_LactationPrecautions>(objectContext, "NDD_LactationPrecautions", "@DrugXml", drugXml, "@SeverityFilter", (int)parameters.LactationSeverityFilter);
            // Pediatric is the only test that also sends the patient's age, taken from AgeInDays.
            if (pediatric)
                results.PediatricPrecautions = Store.Fetch<NDD_PediatricPrecautions>(objectContext, "NDD_PediatricPrecautions", "@DrugXml", drugXml, "@AgeInDays", parameters.AgeInDays, "@SeverityFilter", (int)parameters.PediatricSeverityFilter);
            if (geriatric)
                results.GeriatricPrecautions = Store.Fetch<NDD_GeriatricPrecautions>(objectContext, "NDD_GeriatricPrecautions", "@DrugXml", drugXml, "@SeverityFilter", (int)parameters.GeriaticSeverityFilter);
            return results;
        }

        /// <summary>The version of the drug database that answered the screening; null when it wasn't asked.</summary>
        public NDD_VersionDisclaimer GetFDBVersionInformation(NDD_DrugScreeningResults results)
        {
            // Null-conditional, so a null results object also gives null.
            return results?.Version;
        }

        /// <summary>The drugs as the procedures take them; the new drug, if any, is marked Prospective.</summary>
        static string DrugsXml(DrugItem newDrug, IEnumerable<DrugItem> drugs)
        {
            // List drugs come first and the new drug last. For example, D1 and D2 plus a new drug
            // N give Drugs with D1, D2, then N, where only N has Prospective="1".
            var list = new XElement("Drugs");
            foreach (var drug in drugs)
                list.Add(Drug(drug, false));
            if (newDrug != null)
                list.Add(Drug(newDrug, true));
            return list.ToString();
        }

        /// <summary>
        /// MEDID and GCNSeqNo are written as given, a null Name becomes an empty attribute, and
        /// Prospective is 1 or 0.
        /// </summary>
        static XElement Drug(DrugItem drug, bool prospective)
        {
            return new XElement("Drug", new XAttribute("MEDID", drug.MEDID), new XAttribute("GCNSeqNo", drug.GCNSeqNo),
                new XAttribute("Name", drug.Name ?? string.Empty), new XAttribute("Prospective", prospective ? 1 : 0));
        }

        /// <summary>A report sentence, RTF-escaped when it goes into the RTF report.</summary>
        internal static string Text(string text, bool rtf)
        {
            // Backslashes are escaped first so that the backslashes added before braces are not
            // doubled: "a{b}\c" becomes "a\{b\}\\c".
            return rtf ? text.Replace(@"\", @"\\").Replace("{", @"\{").Replace("}", @"\}") : text;
        }
    }
}
