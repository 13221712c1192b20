/*
 * Builds a plain-text drug screening report from a screening result object, writing everything
 * into one shared StringBuilder. GeneratePlainText either writes a single sentence for a known
 * error or calls the section writers in a fixed order. Each section writer collects its lines in a
 * local builder and adds a heading only when something was written. It then appends that text to
 * the shared builder, putting a separator first when the shared builder already holds text. The
 * version block and the GetActXMessage section are written after either branch, so they appear
 * even when an error sentence replaced the sections.
 */
using System;
using System.Text;
using AppService.Core.Models.Medication;

namespace cyviRix.FrameworkBO.Util.RxFDB
{
    public class NDD_PlainText
    {

        /// <summary>
        /// Returns the whole report as one string. The error checks are exclusive; any other Error
        /// value, including one meaning no error, falls through to section generation. Lines are
        /// separated with explicit "\r\n" and do not depend on the platform newline.
        /// </summary>
        public static string GeneratePlainText(DrugScreeningParameters parameters, NddDrugScreeningResults result)
        {
            StringBuilder plain_sb = new StringBuilder();
            if (result.Error == DrugScreeningError.NoTestsSelected)
            {
                plain_sb.Append("None of the drug screening options have been selected.\r\n");
            }
            else if (result.Error == DrugScreeningError.NoMedications)
            {
                plain_sb.Append("The patient does not have any active medications to screen.\r\n");
            }
            else if (result.Error == DrugScreeningError.NotEnoughMedicationsToTest)
            {
                plain_sb.Append("There was nothing to screen.\r\n");
            }
            else
            {
                // The call order here sets the order of the sections in the report. Each writer
                // reads only its own part of result and skips itself when that part is null or
                // produces no text.
                AddingUserDefinedMedications(result, plain_sb);
                GetInteractionMessage(result, plain_sb);
                GetDuplicateTherapyMessage(result, plain_sb);
                GetDuplicateIngredientMessage(result, plain_sb);

                GetAllergyMessage(result, plain_sb);

                GetMedicalConditionMessage(result, plain_sb);

                GetPregnancyMessage(result, plain_sb);

                GetLactationMessage(result, plain_sb);
                GetPediatricMessage(result, plain_sb);
                GetGeriaticMessage(result, plain_sb);

                // Runs after every screening section, so the list of unscreened user-defined
                // medications comes last among the alerts.
                WarnUserDefinedMedications(result, plain_sb);

                // Checked before the disclaimer is appended, so a zero length here means no
                // section wrote anything. The disclaimer alone does not hide an empty screening.
                if (plain_sb.Length == 0)
                {
                    plain_sb.Append("No medication alerts or precautions were found from FDB.");
                }
                if (!string.IsNullOrEmpty(result.DisclaimerText))
                {
                    plain_sb.Append("\r\n");
                    plain_sb.Append(result.DisclaimerText);
                }
            }
            // Runs for the error branches as well, so version details follow the error sentence
            // too.
            GetFDBVersionInformation(result, plain_sb);
            // This line break plus the trailing breaks of the version block ensure plain_sb is
            // non-empty before GetActXMessage runs.
            plain_sb.Append("\r\n");
            GetActXMessage(result, plain_sb);

            return plain_sb.ToString();
        }

        /// <summary>
        /// Writes a notice when the proposed drug is user-defined. It is called first from
        /// GeneratePlainText, where plain_sb is still empty, so there the separator branch is
        /// skipped and the notice opens the report.
        /// </summary>
        private static void AddingUserDefinedMedications(NddDrugScreeningResults result, StringBuilder plain_sb)
        {
            NddDrugScreeningResults.ProspectiveDrug drug = result.ProposedDrug;
            if (drug != null && drug.IsUserDefined)
            {
                StringBuilder sbtemp = new StringBuilder();
                sbtemp.Append("ADDING USER DEFINED MEDICATION:\r\n Drug screening cannot be performed when adding the user defined medication ");
                sbtemp.Append("\"" + drug.Name);
                sbtemp.Append("\". \r\n");
                if (plain_sb.Length > 0)
                {
                    // AppendLine adds Environment.NewLine after the two explicit breaks, giving a
                    // wider gap than the single "\r\n" separator used by the screening sections.
                    plain_sb.AppendLine("\r\n\r\n");
                }
                plain_sb.Append(sbtemp.ToString());
            }
        }

        /// <summary>
        /// Lists the user-defined medications that were left out of screening as one English
        /// sentence. It returns without output when the result object is null or has no warnings.
        /// </summary>
        private static void WarnUserDefinedMedications(NddDrugScreeningResults result, StringBuilder plain_sb)
        {
            NddDrugScreeningResults.UserDefinedMedicationScreening udResult = result.UserDefinedMedicationResult;
            if (udResult == null)
            {
                return;
            }

            int count = udResult.Warnings.Count;
            if (count == 0)
            {
                return;
            }

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < count; i++)
            {
                NddDrugScreeningResults.UserDefinedMedicationWarning udWarning = udResult.Warnings[i];
                // Joins names into English list form. Three names A, B, C give "A, B and C."; two
                // give "A and B."; a single name gives "A" with no closing period.
                if (count > 1 && count == i + 1)
                {
                    sb.Append(" and ");
                    sb.Append(udWarning.MedicationName);
                    sb.Append(".");
                }
                else if (i + 1 > 1)
                {
                    sb.Append(", ");
                    sb.Append(udWarning.MedicationName);
                }
                else
                {
                    sb.Append(udWarning.MedicationName);
                }
            }
            if (sb.Length > 0)
            {
                StringBuilder sb2 = new StringBuilder();
                string waswere = string.Empty;
                // Chooses the verb and plural to match the count. One name gives "medication was";
                // two or more give "medications were".
                if (count > 1)
                {
                    waswere = "s were";
                }
                else
                {
                    waswere = " was";
                }
                sb2.Append("USER DEFINED MEDICATION PRESENT:\r\nThe following medication");
                sb2.Append(waswere);
                sb2.Append(" not included in any drug screening test: ");
                sb2.Append(sb.ToString());
                sb2.Append("\r\n");
                sb.Append("\\par ");

                if (plain_sb.Length > 0)
                {
                    plain_sb.AppendLine("\r\n\r\n");
                }
                plain_sb.Append(sb2.ToString());
            }
        }

        #region Interactions

        /// <summary>
        /// Adds one "Effect:" line for an interaction. Null or empty descriptions are skipped, so a
        /// finding can have no effect lines.
        /// </summary>
        private static void GetInteractionEffect(string description, StringBuilder sb2)
        {
            if (!String.IsNullOrEmpty(description))
            {
                sb2.Append("Effect: ");
                sb2.Append(description);
                sb2.Append("\r\n");
            }
        }

        /// <summary>
        /// Writes the interaction section, one block per finding. Each block holds the severity and
        /// its description, a sentence naming both medications, and any effect lines. Nothing is
        /// written when InteractionResult is null or has no findings.
        /// </summary>
        private static void GetInteractionMessage(NddDrugScreeningResults result, StringBuilder plain_sb)
        {
            NddDrugScreeningResults.InteractionScreening inResult = result.InteractionResult;

            if (inResult == null)
            {
                return;
            }

            StringBuilder sb = new StringBuilder();
            foreach (NddDrugScreeningResults.InteractionFinding finding in inResult.Findings)
            {
                // Each finding already ends with "\r\n", so this extra break leaves a blank line
                // between consecutive findings.
                if (sb.Length > 0)
                {
                    sb.Append("\r\n");
                }
                sb.Append(finding.Severity.Severity);
                sb.Append(": ");
                sb.Append(finding.Severity.Description);
                sb.Append("\r\n");
                sb.Append("Use of ");
                sb.Append(finding.FirstMedicationName);
                sb.Append(" and ");
                sb.Append(finding.SecondMedicationName);
                sb.Append(" may interact based on the potential interaction between ");
                // Every "/" in the finding description is replaced, so a description "X/Y" reads
                // as "X and Y" in the sentence.
                sb.Append(finding.Description.Replace("/", " and "));
                sb.Append(".\r\n");
                foreach (string message in finding.Effects)
                {
                    GetInteractionEffect(message, sb);
                }
            }
            if (sb.Length > 0)
            {
                // The heading is inserted at the front only after the loop and only when text
                // exists. This keeps an empty findings list from producing a bare heading.
                sb.Insert(0, "INTERACTION ALERT:\r\n");

                if (plain_sb.Length > 0)
                {
                    plain_sb.AppendLine("\r\n");
                }
                plain_sb.Append(sb.ToString());
            }
        }

        #endregion Interactions

        #region DuplicateTherapy

        /// <summary>
        /// Writes one sentence per duplicate-therapy warning, naming both medications and the
        /// shared drug class description. It uses the same blank-line spacing and the same
        /// only-if-non-empty heading rule as the interaction section.
        /// </summary>
        private static void GetDuplicateTherapyMessage(NddDrugScreeningResults result, StringBuilder plain_sb)
        {
            NddDrugScreeningResults.DuplicateTherapyScreening inResult = result.DuplicateTherapyResult;

            if (inResult == null)
            {
                return;
            }

            StringBuilder sb = new StringBuilder();
            foreach (NddDrugScreeningResults.DuplicateTherapyWarning warning in inResult.Warnings)
            {
                if (sb.Length > 0)
                {
                    sb.Append("\r\n");
                }

                sb.Append("Use of ");
                sb.Append(warning.FirstMedicationName);
                sb.Append(" and ");
                sb.Append(warning.SecondMedicationName);
                sb.Append(" may represent a duplication in therapy based on their association to the therapeutic drug class ");
                sb.Append(warning.ClassDescription);
                sb.Append(".\r\n");
            }
            if (sb.Length > 0)
            {
                sb.Insert(0, "DUPLICATE THERAPY ALERT:\r\n");

                if (plain_sb.Length > 0)
                {
                    plain_sb.AppendLine("\r\n");
                }
                plain_sb.Append(sb.ToString());
            }
        }

        #endregion DuplicateTherapy

        #region DuplicateIngredients

        /// <summary>
        /// Writes one sentence per duplicate-ingredient warning, naming both medications and the
        /// ingredient list text as it is given.
        /// </summary>
        private static void GetDuplicateIngredientMessage(NddDrugScreeningResults result, StringBuilder plain_sb)
        {
            NddDrugScreeningResults.DuplicateIngredientScreening inResult = result.DuplicateIngredientResult;

            if (inResult == null)
            {
                return;
            }

            StringBuilder sb = new StringBuilder();
            foreach (var warning in inResult.Warnings)
            {
                if (sb.Length > 0)
                {
                    sb.Append("\r\n");
                }
                sb.Append("Use of ");
                sb.Append(warning.FirstMedicationName);
                sb.Append(" and ");
                sb.Append(warning.SecondMedicationName);
                sb.Append(" represent a duplication based on the following ingredient");
                // IngredientListCount can be null. Null, 0 or 1 produce the singular "ingredient
                // ", while 2 or more produce "ingredients ", for example "ingredients A, B".
                if (warning.IngredientListCount != null && warning.IngredientListCount > 1)
                {
                    sb.Append("s ");
                }
                else
                {
                    sb.Append(" ");
                }
                sb.Append(warning.IngredientList);
                sb.Append(".\r\n");
            }
            if (sb.Length > 0)
            {
                sb.Insert(0, "DUPLICATE INGREDIENT ALERT:\r\n");
                if (plain_sb.Length > 0)
                {
                    plain_sb.AppendLine("\r\n");
                }
                plain_sb.Append(sb.ToString());
            }
        }

        #endregion duplicateIngredients

        #region Allergies

        /// <summary>
        /// Writes the allergy section from the allergy warnings, followed by any user-defined
        /// allergy notice.
        /// </summary>
        private static void GetAllergyMessage(NddDrugScreeningResults result, StringBuilder plain_sb)
        {
            NddDrugScreeningResults.AllergyScreening allergies = result.AllergyResult;

            if (allergies == null)
            {
                return;
            }
            StringBuilder sb = new StringBuilder();
            // Reads result.AllergyResult directly; this is the same object that was just checked
            // for null as allergies.
            foreach (NddDrugScreeningResults.AllergyWarning alWarnings in result.AllergyResult.Warnings)
            {
                if (sb.Length > 0)
                {
                    sb.Append("\r\n");
                }

                sb.Append("Use of ");
                sb.Append(alWarnings.MedicationName);
                sb.Append(" may result in an allergic reaction based on a reported history of allergy to ");
                sb.Append(alWarnings.AllergenName);
                sb.Append(".\r\n");
            }

            // The user-defined allergy notice is written into this section's local builder before
            // the heading is inserted. It therefore appears under ALLERGY ALERT, and it makes the
            // section appear even when there are no allergy warnings.
            WarnUserDefinedAlleriesRTF(result, sb);

            if (sb.Length > 0)
            {
                sb.Insert(0, "ALLERGY ALERT:\r\n");
                if (plain_sb.Length > 0)
                {
                    plain_sb.AppendLine("\r\n");
                }
                plain_sb.Append(sb.ToString());
            }
        }

        /// <summary>
        /// The plain_sb parameter here receives the allergy section's local builder, not the report
        /// builder. Count stays 0 when UserDefinedAllergyResult is null, and the method then
        /// returns without writing anything.
        /// </summary>
        private static void WarnUserDefinedAlleriesRTF(NddDrugScreeningResults result, StringBuilder plain_sb)
        {
            int count = 0;

            if (result.UserDefinedAllergyResult != null)
            {
                count = result.UserDefinedAllergyResult.Warnings.Count;
            }
            if (count == 0)
            {
                return;
            }

            StringBuilder sb = new StringBuilder();
            // Uses the same list joining as WarnUserDefinedMedications. One name is written with
            // no closing period, while two or more end with " and" plus the last name and a
            // period.
            for (int i = 0; i < count; i++)
            {
                string udWarning = result.UserDefinedAllergyResult.Warnings[i].AllergyName;
                if (count > 1 && count == i + 1)
                {
                    sb.Append(" and ");
                    sb.Append(udWarning);
                    sb.Append(".");
                }
                else if (i + 1 > 1)
                {
                    sb.Append(", ");
                    sb.Append(udWarning);
                }
                else
                {
                    sb.Append(udWarning);
                }

            }

            StringBuilder sb2 = new StringBuilder();
            string waswere = string.Empty;

            // The word stem "allerg" is completed here, so one name gives "allergy was" and two or
            // more give "allergies were".
            if (count > 1)
            {
                waswere = "ies were";
            }
            else
            {
                waswere = "y was";
            }
            sb2.Append("CUSTOM DRUG ALLERGY PRESENT:\r\nThe following drug allerg");
            sb2.Append(waswere);
            sb2.Append(" not included in any allergy to drug screening test: ");
            sb2.Append(sb.ToString());
            sb2.Append("\r\n");

            // Separates the notice from any allergy warnings already written to the section
            // builder.
            if (plain_sb.Length > 0)
            {
                plain_sb.AppendLine("\r\n");
            }
            plain_sb.Append(sb2.ToString());
        }

        #endregion Allergies

        #region MedicalCondition

        /// <summary>
        /// Writes one block per medical-condition finding, giving the severity and a sentence that
        /// combines the condition description with the related disease description.
        /// </summary>
        private static void GetMedicalConditionMessage(NddDrugScreeningResults result, StringBuilder plain_sb)
        {
            NddDrugScreeningResults.MedicalConditionScreening meds = result.MedicalConditionResult;

            if (meds == null)
            {
                return;
            }

            StringBuilder sb = new StringBuilder();
            foreach (NddDrugScreeningResults.MedicalConditionFinding finding in meds.Findings)
            {
                if (sb.Length > 0)
                {
                    sb.Append("\r\n");
                }
                sb.Append(finding.Severity.Severity);
                sb.Append(": ");
                sb.Append(finding.Severity.Description);
                sb.Append("\r\n");
                sb.Append("Use of ");
                sb.Append(finding.MedicationName);
                sb.Append(" is contraindicated when ");
                sb.Append(finding.FdbDescription);
                sb.Append(", a condition related to ");
                sb.Append(finding.DiseaseDescription);
                sb.Append(", exists.\r\n");
            }
            if (sb.Length > 0)
            {
                sb.Insert(0, "MEDICAL CONDITION PRECAUTION:\r\n");
                if (plain_sb.Length > 0)
                {
                    plain_sb.AppendLine("\r\n");
                }
                plain_sb.Append(sb.ToString());
            }
        }
        #endregion MedicalCondition

        #region Pregnancy

        /// <summary>
        /// Writes one block per pregnancy finding: a severity line followed by the medication name
        /// and its narrative. The pediatric and geriatric sections use the same layout.
        /// </summary>
        private static void GetPregnancyMessage(NddDrugScreeningResults result, StringBuilder plain_sb)
        {
            NddDrugScreeningResults.PregnancyScreening preg = result.PregnancyResult;

            if (preg == null)
            {
                return;
            }

            StringBuilder sb = new StringBuilder();
            foreach (NddDrugScreeningResults.PregnancyFinding finding in preg.Findings)
            {
                if (sb.Length > 0)
                {
                    sb.Append("\r\n");
                }
                sb.Append(finding.Severity.Severity);
                sb.Append(": ");
                sb.Append(finding.Severity.Description);
                sb.Append("\r\n");
                sb.Append(finding.MedicationName);
                sb.Append(" ");
                sb.Append(finding.Narrative);
                sb.Append("\r\n");
            }
            if (sb.Length > 0)
            {
                sb.Insert(0, "PREGNANCY PRECAUTION:\r\n");
                if (plain_sb.Length > 0)
                {
                    plain_sb.AppendLine("\r\n");
                }
                plain_sb.Append(sb.ToString());
            }
        }
        #endregion Pregnancy

        #region Lactation

        /// <summary>
        /// Writes one block per lactation finding. The infant-effect and excretion lines are added
        /// only when those texts are non-empty.
        /// </summary>
        private static void GetLactationMessage(NddDrugScreeningResults result, StringBuilder plain_sb)
        {
            NddDrugScreeningResults.LactationScreening lact = result.LactationResult;

            if (lact == null)
            {
                return;
            }

            StringBuilder sb = new StringBuilder();
            foreach (NddDrugScreeningResults.LactationFinding finding in lact.Findings)
            {
                if (sb.Length > 0)
                {
                    sb.Append("\r\n");
                }
                sb.Append(finding.Severity.Severity);
                sb.Append(": ");
                sb.Append(finding.Severity.Description);
                sb.Append("\r\n");
                sb.Append(finding.MedicationName);
                sb.Append(" ");
                sb.Append(finding.SeverityDescription);
                if (!String.IsNullOrEmpty(finding.EffectsOnInfant))
                {
                    sb.Append("\r\n");
                    sb.Append("Effects On Infant: ");
                    sb.Append(finding.EffectsOnInfant);
                }
                if (!String.IsNullOrEmpty(finding.ExcretionPotential))
                {
                    sb.Append("\r\n");
                    sb.Append("Excretion Potential: ");
                    sb.Append(finding.ExcretionPotential);
                }
                // Closes each block with a line break whichever optional lines were written, so
                // the break between findings still leaves a blank line.
                sb.Append("\r\n");
            }
            if (sb.Length > 0)
            {
                sb.Insert(0, "LACTATION PRECAUTION:\r\n");
                if (plain_sb.Length > 0)
                {
                    plain_sb.AppendLine("\r\n");
                }
                plain_sb.Append(sb.ToString());
            }
        }
        #endregion Lactation
        #region Pediatric

        /// <summary>
        /// Writes pediatric findings in the same layout as the pregnancy section, under its own
        /// heading.
        /// </summary>
        private static void GetPediatricMessage(NddDrugScreeningResults result, StringBuilder plain_sb)
        {
            NddDrugScreeningResults.PediatricScreening peds = result.PediatricResult;

            if (peds == null)
            {
                return;
            }

            StringBuilder sb = new StringBuilder();
            foreach (NddDrugScreeningResults.PediatricFinding finding in peds.Findings)
            {
                if (sb.Length > 0)
                {
                    sb.Append("\r\n");
                }
                sb.Append(finding.Severity.Severity);
                sb.Append(": ");
                sb.Append(finding.Severity.Description);
                sb.Append("\r\n");
                sb.Append(finding.MedicationName);
                sb.Append(" ");
                sb.Append(finding.Narrative);
                sb.Append("\r\n");
            }
            if (sb.Length > 0)
            {
                sb.Insert(0, "PEDIATRIC PRECAUTION:\r\n");
                if (plain_sb.Length > 0)
                {
                    plain_sb.AppendLine("\r\n");
                }
                plain_sb.Append(sb.ToString());
            }
        }

        #endregion Pediatric

        #region Geriatrics

        /// <summary>
        /// Writes geriatric findings in the same layout as the pregnancy section, under its own
        /// heading.
        /// </summary>
        private static void GetGeriaticMessage(NddDrugScreeningResults result, StringBuilder plain_sb)
        {
            NddDrugScreeningResults.GeriatricScreening geri = result.GeriatricResult;

            if (geri == null)
            {
                return;
            }

            StringBuilder sb = new StringBuilder();
            foreach (NddDrugScreeningResults.GeriatricFinding finding in geri.Findings)
            {
                if (sb.Length > 0)
                {
                    sb.Append("\r\n");
                }
                sb.Append(finding.Severity.Severity);
                sb.Append(": ");
                sb.Append(finding.Severity.Description);
                sb.Append("\r\n");
                sb.Append(finding.MedicationName);
                sb.Append(" ");
                sb.Append(finding.Narrative);
                sb.Append("\r\n");
            }
            if (sb.Length > 0)
            {
                sb.Insert(0, "GERIATRIC PRECAUTION:\r\n");
                if (plain_sb.Length > 0)
                {
                    plain_sb.AppendLine("\r\n");
                }
                plain_sb.Append(sb.ToString());
            }
        }
        #endregion Geriatrics

        private static void GetFDBVersionInformation(NddDrugScreeningResults result, StringBuilder plain_sb)
        {
            plain_sb.Append("\r\n\r\n");
            if (result.Version != null)
            {
                string ExpWarning = result.Version.ExpirationWarning;
                if (!string.IsNullOrEmpty(ExpWarning))
                {
                    plain_sb.Append(ExpWarning);
                    plain_sb.Append("\r\n");
                }

                plain_sb.Append(result.Version.VersionInformation);
                plain_sb.Append("\r\n");
                plain_sb.Append(result.Version.Copyright);
                plain_sb.Append("\r\n");
            }
        }

        /// <summary>
        /// Writes the final section, one Seriousness and Summary pair per warning. Because the
        /// version block and the trailing break always write text first, plain_sb is never empty
        /// here and the separator is always added before this section.
        /// </summary>
        private static void GetActXMessage(NddDrugScreeningResults result, StringBuilder plain_sb)
        {
            NddDrugScreeningResults.ActXScreening actx = result.ActXResult;

            if (actx == null)
            {
                return;
            }
            StringBuilder sb = new StringBuilder();

            foreach (NddDrugScreeningResults.ActXWarning warning in actx.Warnings)
            {
                if (sb.Length > 0)
                {
                    sb.Append("\r\n");
                }

                // String concatenation puts the label in front of the value; a null value gives
                // the label alone.
                sb.Append("Seriousness: " + warning.Seriousness);
                sb.Append("\r\n");
                sb.Append("Summary: " + warning.ShortSummary);
                sb.Append("\r\n");
            }

            if (sb.Length > 0)
            {
                sb.Insert(0, "ActX PRECAUTION:\r\n");
                if (plain_sb.Length > 0)
                {
                    plain_sb.AppendLine("\r\n");
                }
                plain_sb.Append(sb.ToString());
            }
        }
    }
}
