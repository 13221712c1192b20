/*
 * Compares an incoming social history update for one patient with the patient's stored history
 * answers and renders each difference as an HTML table row, returning the markup and a row count.
 * GenerateHtml drives ProcessSocialHistoryChanges, which calls one Process method per field in a
 * fixed order and joins whatever each one returns. Each Process method maps its field name to a
 * question GUID through MapFromQuestionName and loads the active ListQuestion. It then turns the
 * incoming value into answer text and, usually through GenerateHTMLIndividualSocialHistoryRow,
 * compares it with the newest stored PatientHistoryDetail for that question. One
 * IcHtmlGenerationDetails instance is passed through every call and supplies the success flag and
 * row count handed back to the caller, while tobacco status takes its own path that matches
 * equivalent wordings through TobaccoValueIsChanged.
 */
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces.Intelichart;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace cyviRix.FrameworkBO.InteliChart.Messages
{
    /// <summary>
    /// Social history variant of the generator interface. ValueIsChanged, CreateChangedItemHtml,
    /// CreateErrorTableHtml and CreateChangesTableHtml are inherited from IcHtmlGeneratorBase. The
    /// class declares no fields, so each call works only on its arguments and on the database
    /// reached through the ObjectContext.
    /// </summary>
    public class IcHtmlGeneratorSocialHistory : IcHtmlGeneratorBase, IIcHtmlGenerator<SocialHistoryUpdateDto>
    {
        #region Implementing Base Class Functions

        /// <summary>
        /// Overload without a database context: it reads neither argument and builds no markup. It
        /// returns the success flag of a freshly created details object, no HTML and a row count of
        /// zero.
        /// </summary>
        public IcGenerateHtmlResults GenerateHtml(Person localPerson, SocialHistoryUpdateDto updateDto)
        {
            IcHtmlGenerationDetails htmlGenerationDetails = new IcHtmlGenerationDetails();
            return new IcGenerateHtmlResults(htmlGenerationDetails.IsSuccess, null, 0);
        }

        /// <summary>
        /// Main entry point. It returns null HTML and zero rows when either argument is null, or
        /// when nothing changed and no failure was recorded. Otherwise the result carries the error
        /// table, the changes table and the row count gathered while processing.
        /// </summary>
        public IcGenerateHtmlResults GenerateHtml(ObjectContext oc, Person localPerson, SocialHistoryUpdateDto updateDto)
        {
            IcHtmlGenerationDetails htmlGenerationDetails = new IcHtmlGenerationDetails();

            // Guard before any query: GetPatientHistoryDetailRow reads localPerson.PersonUid and
            // ProcessSocialHistoryChanges reads the DTO's properties. A null here therefore
            // returns early with whatever IsSuccess a new details object reports.
            if (localPerson == null || updateDto == null)
            {
                return new IcGenerateHtmlResults(htmlGenerationDetails.IsSuccess, null, 0);
            }

            // The details object is handed to every comparison, and its state is read only after
            // this call returns, so the checks below see whatever the processing recorded.
            string individualChangesTable = ProcessSocialHistoryChanges(
                oc,
                localPerson,
                updateDto,
                htmlGenerationDetails);

            //If no changes, don't create an email.
            if (string.IsNullOrWhiteSpace(individualChangesTable) && htmlGenerationDetails.IsSuccess)
            {
                return new IcGenerateHtmlResults(htmlGenerationDetails.IsSuccess, null, 0);
            }

            // Reached when there are changes, or when a failure was recorded even with no changes;
            // in that second case the error table is still produced. The error table is appended
            // before the changes table, so errors come first in the output.
            StringBuilder html = new StringBuilder("");
            html.Append(CreateErrorTableHtml(htmlGenerationDetails));
            html.Append(CreateChangesTableHtml(individualChangesTable));

            // The row count comes from the details object, not from counting rows in the generated
            // markup.
            return new IcGenerateHtmlResults(htmlGenerationDetails.IsSuccess, html.ToString(), htmlGenerationDetails.GeneratedRowCount);
        }
        #endregion

        #region Processing Functions
        /// <summary>
        /// Appends one fragment per field in a fixed order, and that order becomes the order of
        /// rows in the changes table. Each processor returns an empty string when it has nothing to
        /// report, so skipped fields leave no gap. Every processor runs its own question and
        /// history lookups, so a single update issues many queries.
        /// </summary>
        private string ProcessSocialHistoryChanges(ObjectContext oc, Person localPerson, SocialHistoryUpdateDto incomingSocialHxChanges, IcHtmlGenerationDetails htmlGenerationDetails)
        {
            StringBuilder changesMarkup = new StringBuilder("");

            //Activity Description (Activity List String)
            changesMarkup.Append(ProcessActivityDescriptionList(oc, localPerson, incomingSocialHxChanges.ActivityListString, htmlGenerationDetails));


            changesMarkup.Append(ProcessActivityLevel(oc, localPerson, incomingSocialHxChanges.ActivityLevel, htmlGenerationDetails));

            changesMarkup.Append(ProcessExerciseFrequency(oc, localPerson, incomingSocialHxChanges.ExerciseFrequency, htmlGenerationDetails));

            changesMarkup.Append(ProcessExerciseHoursPerWeek(oc, localPerson, incomingSocialHxChanges.ExerciseHoursPerWeek, htmlGenerationDetails));

            changesMarkup.Append(ProcessIsActivityHealthClubMember(oc, localPerson, incomingSocialHxChanges.IsActivityHealthClubMember, htmlGenerationDetails));

            changesMarkup.Append(ProcessIsAlcoholUse(oc, localPerson, incomingSocialHxChanges.IsAlcoholUse, htmlGenerationDetails));

            changesMarkup.Append(ProcessAlcoholStartAge(oc, localPerson, incomingSocialHxChanges.AlcoholStartAge, htmlGenerationDetails));

            changesMarkup.Append(ProcessIsAlcoholFamilyProblem(oc, localPerson, incomingSocialHxChanges.IsAlcoholFamilyProblem, htmlGenerationDetails));

            changesMarkup.Append(ProcessAlcoholFrequency(oc, localPerson, incomingSocialHxChanges.AlcoholFrequency, htmlGenerationDetails));

            changesMarkup.Append(ProcessAlcoholType(oc, localPerson, incomingSocialHxChanges.AlcoholType, htmlGenerationDetails));

            changesMarkup.Append(ProcessAlcoholAmountPerDay(oc, localPerson, incomingSocialHxChanges.AlcoholAmountPerDay, htmlGenerationDetails));

            changesMarkup.Append(ProcessAlcoholLastTime(oc, localPerson, incomingSocialHxChanges.AlcoholLastTime, htmlGenerationDetails));

            changesMarkup.Append(ProcessIsCaffeineUse(oc, localPerson, incomingSocialHxChanges.IsCaffeineUse, htmlGenerationDetails));

            changesMarkup.Append(ProcessCaffeineAmountPerDay(oc, localPerson, incomingSocialHxChanges.CaffeineAmountPerDay, htmlGenerationDetails));

            changesMarkup.Append(ProcessCaffeineType(oc, localPerson, incomingSocialHxChanges.CaffeineType, htmlGenerationDetails));

            // Tobacco status takes three inputs at once: vendor text, a coded status and a usage
            // flag. ProcessTobaccoHistory tries them in that order.
            changesMarkup.Append(ProcessTobaccoHistory(oc, localPerson, incomingSocialHxChanges.VendorTobaccoStatusMeaningfulUse, incomingSocialHxChanges.SmokerStatusSnowmed, incomingSocialHxChanges.IsTobaccoUse, htmlGenerationDetails));

            changesMarkup.Append(ProcessTobaccoAmountPerDay(oc, localPerson, incomingSocialHxChanges.TobaccoAmountPerDay, htmlGenerationDetails));

            changesMarkup.Append(ProcessTobaccoType(oc, localPerson, incomingSocialHxChanges.TobaccoType, htmlGenerationDetails));

            changesMarkup.Append(ProcessTobaccoYears(oc, localPerson, incomingSocialHxChanges.TobaccoYears, htmlGenerationDetails));

            changesMarkup.Append(ProcessTobaccoQuitAttempts(oc, localPerson, incomingSocialHxChanges.TobaccoQuitAttempts, htmlGenerationDetails));

            changesMarkup.Append(ProcessTobaccoStopDate(oc, localPerson, incomingSocialHxChanges.TobaccoStopDate, htmlGenerationDetails));

            changesMarkup.Append(ProcessIsTobaccoPassiveSmoke(oc, localPerson, incomingSocialHxChanges.IsTobaccoPassiveSmoke, htmlGenerationDetails));

            changesMarkup.Append(ProcessNumberOfSons(oc, localPerson, incomingSocialHxChanges.NumberOfSons, htmlGenerationDetails));

            changesMarkup.Append(ProcessNumberOfDaughters(oc, localPerson, incomingSocialHxChanges.NumberOfDaughters, htmlGenerationDetails));

            // The children count is derived from the sons and daughters values. The DTO's
            // NumberOfChildren property is used only as a lookup key inside
            // ProcessNumberOfChildren.
            changesMarkup.Append(ProcessNumberOfChildren(oc, localPerson, incomingSocialHxChanges.NumberOfSons, incomingSocialHxChanges.NumberOfDaughters, htmlGenerationDetails));

            changesMarkup.Append(ProcessBirthPlace(oc, localPerson, incomingSocialHxChanges.BirthPlace, htmlGenerationDetails));

            changesMarkup.Append(ProcessOccupation(oc, localPerson, incomingSocialHxChanges.Occupation, htmlGenerationDetails));

            changesMarkup.Append(ProcessMaritalStatus(oc, localPerson, incomingSocialHxChanges.MaritalStatus, htmlGenerationDetails));

            changesMarkup.Append(ProcessEducationLevel(oc, localPerson, incomingSocialHxChanges.EducationLevel, htmlGenerationDetails));

            changesMarkup.Append(ProcessIsRetired(oc, localPerson, incomingSocialHxChanges.IsRetired, htmlGenerationDetails));

            // The IsHomeAlarmSmoke value feeds ProcessIsHomeAlarmCO, which maps that same property
            // name to its question GUID.
            changesMarkup.Append(ProcessIsHomeAlarmCO(oc, localPerson, incomingSocialHxChanges.IsHomeAlarmSmoke, htmlGenerationDetails));

            return changesMarkup.ToString();
        }

        /// <summary>
        /// Shared comparison used by most fields. It loads the newest stored answer for the
        /// question and returns a changed-item row when the stored text differs from the new text,
        /// or when no stored answer exists (shown as a change from blank). It returns an empty
        /// string when the values match. newAnswerName is lowercased, so it must not be null; every
        /// caller here passes a non-null string.
        /// </summary>
        private string GenerateHTMLIndividualSocialHistoryRow(
            ObjectContext oc,
            Person localPerson,
            ListQuestion question,
            string newAnswerName,
            IcHtmlGenerationDetails htmlGenerationDetails)
        {
            PatientHistoryDetail historyDetailRow = GetPatientHistoryDetailRow(oc, localPerson, question.QuestionUid);

            if (historyDetailRow != null)
            {
                // Both sides are lowercased before ValueIsChanged, so a case-only difference such
                // as stored "Yes" against new "yes" is not reported. A null stored answer is
                // compared as an empty string. The row itself shows both values in their original
                // case.
                if (ValueIsChanged((historyDetailRow.AnswerName ?? string.Empty).ToLower(), newAnswerName.ToLower()))
                {
                    return CreateChangedItemHtml(question.Name, historyDetailRow.AnswerName, newAnswerName, htmlGenerationDetails);
                }
                return string.Empty;
            }

            //No entry currently exists. This is a change.
            return CreateChangedItemHtml(question.Name, "", newAnswerName, htmlGenerationDetails);
        }

        /// <summary>
        /// Free-text pattern used by most string fields. A null, empty or whitespace value counts
        /// as not sent and produces nothing, even when a stored answer exists, so these fields
        /// never report a value being cleared. The question lookup runs only after the value passes
        /// that check.
        /// </summary>
        private string ProcessActivityDescriptionList(ObjectContext oc, Person localPerson, string activityDescriptionList, IcHtmlGenerationDetails htmlGenerationDetails)
        {
            string processedVal = string.Empty;

            if (!string.IsNullOrWhiteSpace(activityDescriptionList))
            {
                var question = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.ActivityListString)));
                if (question != null)
                {
                    processedVal = activityDescriptionList;
                    return GenerateHTMLIndividualSocialHistoryRow(oc, localPerson, question, processedVal, htmlGenerationDetails);
                }
            }
            return string.Empty;
        }


        /// <summary>
        /// Same free-text pattern; the incoming level text is used unchanged as the answer.
        /// </summary>
        private string ProcessActivityLevel(ObjectContext oc, Person localPerson, string activityLevel, IcHtmlGenerationDetails htmlGenerationDetails)
        {
            string processedVal = string.Empty;

            if (!string.IsNullOrWhiteSpace(activityLevel))
            {
                var question = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.ActivityLevel)));
                if (question != null)
                {
                    processedVal = activityLevel;
                    return GenerateHTMLIndividualSocialHistoryRow(oc, localPerson, question, processedVal, htmlGenerationDetails);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Same free-text pattern as ProcessActivityDescriptionList.
        /// </summary>
        private string ProcessExerciseFrequency(ObjectContext oc, Person localPerson, string exerciseFrequency, IcHtmlGenerationDetails htmlGenerationDetails)
        {
            string processedVal = string.Empty;

            if (!string.IsNullOrWhiteSpace(exerciseFrequency))
            {
                var question = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.ExerciseFrequency)));
                if (question != null)
                {
                    processedVal = exerciseFrequency;
                    return GenerateHTMLIndividualSocialHistoryRow(oc, localPerson, question, processedVal, htmlGenerationDetails);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// The hours value arrives as text and is compared as text, so "3" and "3.0" count as
        /// different answers.
        /// </summary>
        private string ProcessExerciseHoursPerWeek(ObjectContext oc, Person localPerson, string exerciseHoursPerWeek, IcHtmlGenerationDetails htmlGenerationDetails)
        {
            string processedVal = string.Empty;

            if (!string.IsNullOrWhiteSpace(exerciseHoursPerWeek))
            {
                var question = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.ExerciseHoursPerWeek)));
                if (question != null)
                {
                    processedVal = exerciseHoursPerWeek;
                    return GenerateHTMLIndividualSocialHistoryRow(oc, localPerson, question, processedVal, htmlGenerationDetails);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Boolean pattern. True always yields "Yes". False yields "No" only when a stored answer
        /// already exists, because a false flag cannot be told apart from a field that was not
        /// sent. Example: false with stored "Yes" reports Yes to No; false with no stored row
        /// reports nothing. The stored row is fetched here and again inside
        /// GenerateHTMLIndividualSocialHistoryRow.
        /// </summary>
        private string ProcessIsActivityHealthClubMember(ObjectContext oc, Person localPerson, bool isActivityHealthClubMember, IcHtmlGenerationDetails htmlGenerationDetails)
        {
            string processedVal = string.Empty;

            var question = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.IsActivityHealthClubMember)));
            if (question != null)
            {
                var exists = GetPatientHistoryDetailRow(oc, localPerson, question.QuestionUid);

                if (isActivityHealthClubMember || exists != null)
                {
                    processedVal = isActivityHealthClubMember ? "Yes" : "No";
                    return GenerateHTMLIndividualSocialHistoryRow(oc, localPerson, question, processedVal, htmlGenerationDetails);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Alcohol use turns its flag into answer text. When the flag is false, it keeps any stored
        /// answer other than the current-drinker wording.
        /// </summary>
        private string ProcessIsAlcoholUse(ObjectContext oc, Person localPerson, bool isAlcoholUse, IcHtmlGenerationDetails htmlGenerationDetails)
        {
            string processedVal = string.Empty;

            var question = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.IsAlcoholUse)));

            if (question != null)
            {
                var exists = GetPatientHistoryDetailRow(oc, localPerson, question.QuestionUid);

                if (isAlcoholUse || exists != null)
                {
                    // When the flag is false, exists is non-null here because of the check above.
                    // A stored answer that is non-empty and, after trimming, not "Currently drinks
                    // alcohol" is reused as the new value, so the comparison finds no change and
                    // no row is produced. Example: stored "Currently drinks alcohol" with false
                    // becomes "Does not currently drink alcohol" and is reported. A stored empty
                    // answer with false gives the same text.
                    if (!isAlcoholUse && !string.IsNullOrEmpty(exists.AnswerName) && !exists.AnswerName.Trim().Equals("Currently drinks alcohol"))
                        processedVal = exists.AnswerName;
                    else
                        processedVal = isAlcoholUse ? "Currently drinks alcohol" : "Does not currently drink alcohol";

                    return GenerateHTMLIndividualSocialHistoryRow(oc, localPerson, question, processedVal, htmlGenerationDetails);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Same Yes/No rule as ProcessIsActivityHealthClubMember: false is reported only against an
        /// existing stored answer.
        /// </summary>
        private string ProcessIsAlcoholFamilyProblem(ObjectContext oc, Person localPerson, bool isAlcoholFamilyProblem, IcHtmlGenerationDetails htmlGenerationDetails)
        {
            string processedVal = string.Empty;

            var question = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.IsAlcoholFamilyProblem)));
            if (question != null)
            {
                var exists = GetPatientHistoryDetailRow(oc, localPerson, question.QuestionUid);

                if (isAlcoholFamilyProblem || exists != null)
                {
                    processedVal = isAlcoholFamilyProblem ? "Yes" : "No";
                    return GenerateHTMLIndividualSocialHistoryRow(oc, localPerson, question, processedVal, htmlGenerationDetails);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Same free-text pattern; the frequency text is compared as sent.
        /// </summary>
        private string ProcessAlcoholFrequency(ObjectContext oc, Person localPerson, string alcoholFrequency, IcHtmlGenerationDetails htmlGenerationDetails)
        {
            string processedVal = string.Empty;

            if (!string.IsNullOrWhiteSpace(alcoholFrequency))
            {
                var question = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.AlcoholFrequency)));
                if (question != null)
                {
                    processedVal = alcoholFrequency;
                    return GenerateHTMLIndividualSocialHistoryRow(oc, localPerson, question, processedVal, htmlGenerationDetails);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Same free-text pattern; the type text is compared as sent.
        /// </summary>
        private string ProcessAlcoholType(ObjectContext oc, Person localPerson, string alcoholType, IcHtmlGenerationDetails htmlGenerationDetails)
        {
            string processedVal = string.Empty;

            if (!string.IsNullOrWhiteSpace(alcoholType))
            {
                var question = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.AlcoholType)));
                if (question != null)
                {
                    processedVal = alcoholType;
                    return GenerateHTMLIndividualSocialHistoryRow(oc, localPerson, question, processedVal, htmlGenerationDetails);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Same free-text pattern; the amount arrives as text, so no numeric normalisation happens
        /// before the comparison.
        /// </summary>
        private string ProcessAlcoholAmountPerDay(ObjectContext oc, Person localPerson, string alcoholAmountPerDay, IcHtmlGenerationDetails htmlGenerationDetails)
        {
            string processedVal = string.Empty;

            if (!string.IsNullOrWhiteSpace(alcoholAmountPerDay))
            {
                var question = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.AlcoholAmountPerDay)));
                if (question != null)
                {
                    processedVal = alcoholAmountPerDay;
                    return GenerateHTMLIndividualSocialHistoryRow(oc, localPerson, question, processedVal, htmlGenerationDetails);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Ages of zero or below count as not sent. A positive age is written with ToString, so 42
        /// becomes "42". No stored-row check is made, so a start age can never be reported as
        /// removed.
        /// </summary>
        private string ProcessAlcoholStartAge(ObjectContext oc, Person localPerson, int alcoholStartAge, IcHtmlGenerationDetails htmlGenerationDetails)
        {
            string processedVal = string.Empty;

            if (alcoholStartAge > 0)
            {
                var question = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.AlcoholStartAge)));
                if (question != null)
                {
                    processedVal = alcoholStartAge.ToString();
                    return GenerateHTMLIndividualSocialHistoryRow(oc, localPerson, question, processedVal, htmlGenerationDetails);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// The text is reformatted only when DateTime.TryParse accepts it under the current
        /// culture. ToShortDateString then drops any time part, so a full timestamp and a bare date
        /// for the same day give the same answer text. Text that does not parse is compared exactly
        /// as sent.
        /// </summary>
        private string ProcessAlcoholLastTime(ObjectContext oc, Person localPerson, string alcoholLastTime, IcHtmlGenerationDetails htmlGenerationDetails)
        {
            string processedVal = string.Empty;

            if (!string.IsNullOrWhiteSpace(alcoholLastTime))
            {
                var question = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.AlcoholLastTime)));
                if (question != null)
                {
                    processedVal = alcoholLastTime.ToString();
                    if (DateTime.TryParse(processedVal, out DateTime lastDrinkTime))
                    {
                        processedVal = lastDrinkTime.ToShortDateString();
                    }
                    return GenerateHTMLIndividualSocialHistoryRow(oc, localPerson, question, processedVal, htmlGenerationDetails);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Same Yes/No rule: a true flag is always compared, and a false flag only against a stored
        /// answer.
        /// </summary>
        private string ProcessIsCaffeineUse(ObjectContext oc, Person localPerson, bool isCaffeineUse, IcHtmlGenerationDetails htmlGenerationDetails)
        {
            string processedVal = string.Empty;

            var question = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.IsCaffeineUse)));
            if (question != null)
            {
                var exists = GetPatientHistoryDetailRow(oc, localPerson, question.QuestionUid);

                if (isCaffeineUse || exists != null)
                {
                    processedVal = isCaffeineUse ? "Yes" : "No";
                    return GenerateHTMLIndividualSocialHistoryRow(oc, localPerson, question, processedVal, htmlGenerationDetails);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Same free-text pattern as the other string fields.
        /// </summary>
        private string ProcessCaffeineType(ObjectContext oc, Person localPerson, string caffeineType, IcHtmlGenerationDetails htmlGenerationDetails)
        {
            string processedVal = string.Empty;

            if (!string.IsNullOrWhiteSpace(caffeineType))
            {
                var question = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.CaffeineType)));
                if (question != null)
                {
                    processedVal = caffeineType;
                    return GenerateHTMLIndividualSocialHistoryRow(oc, localPerson, question, processedVal, htmlGenerationDetails);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Same free-text pattern as the other string fields.
        /// </summary>
        private string ProcessCaffeineAmountPerDay(ObjectContext oc, Person localPerson, string caffeineAmountPerDay, IcHtmlGenerationDetails htmlGenerationDetails)
        {
            string processedVal = string.Empty;

            if (!string.IsNullOrWhiteSpace(caffeineAmountPerDay))
            {
                var question = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.CaffeineAmountPerDay)));
                if (question != null)
                {
                    processedVal = caffeineAmountPerDay;
                    return GenerateHTMLIndividualSocialHistoryRow(oc, localPerson, question, processedVal, htmlGenerationDetails);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// One question with three possible inputs, tried in order: vendor text, then the coded
        /// status translated by GetSnomedTobaccoValue, then the usage flag. Only the first
        /// non-blank text input is considered. If it matches the stored answer, the method returns
        /// nothing and the later inputs are never tried. Vendor and coded values use
        /// TobaccoValueIsChanged instead of the shared row helper, so equivalent wordings are not
        /// reported as changes.
        /// </summary>
        private string ProcessTobaccoHistory(ObjectContext oc, Person localPerson, string vendorTobaccoStatusMeaningfulUse, string snomedSmokerStatus, bool isTobaccoUse, IcHtmlGenerationDetails htmlGenerationDetails)
        {
            var question = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.VendorTobaccoStatusMeaningfulUse)));

            if (question != null)
            {
                var exists = GetPatientHistoryDetailRow(oc, localPerson, question.QuestionUid);

                if (!string.IsNullOrWhiteSpace(vendorTobaccoStatusMeaningfulUse))
                {
                    var processedVendorVal = vendorTobaccoStatusMeaningfulUse;

                    if (exists != null)
                    {
                        // TobaccoValueIsChanged returns false when the stored answer is blank. A
                        // stored row with an empty answer therefore produces nothing here, while a
                        // missing row is reported as a change from blank.
                        if (TobaccoValueIsChanged(exists.AnswerName, processedVendorVal))
                        {
                            return CreateChangedItemHtml(question.Name, exists.AnswerName, processedVendorVal, htmlGenerationDetails);

                        }
                    }
                    else
                    {
                        return CreateChangedItemHtml(question.Name, "", processedVendorVal, htmlGenerationDetails);
                    }
                }
                else if (!string.IsNullOrWhiteSpace(snomedSmokerStatus))
                {

                    // Unlisted codes come back unchanged, so the raw code text becomes the answer.
                    var processedSnomedValue = GetSnomedTobaccoValue(snomedSmokerStatus);

                    if (exists != null)
                    {
                        if (TobaccoValueIsChanged(exists.AnswerName, processedSnomedValue))
                        {
                            return CreateChangedItemHtml(question.Name, exists.AnswerName, processedSnomedValue, htmlGenerationDetails);

                        }
                    }
                    else if (!processedSnomedValue.Equals("Unknown if ever smoked", StringComparison.OrdinalIgnoreCase))
                    {
                        return CreateChangedItemHtml(question.Name, "", processedSnomedValue, htmlGenerationDetails);
                    }
                }
                //Default value sent if current user status is unknown
                else if (isTobaccoUse && exists == null)
                {
                    // Used only when neither text input is present and no stored answer exists; a
                    // true flag against an existing answer produces nothing. Because no row
                    // exists, the shared helper reports this as a change from blank.
                    var processedVal = "Smoker, current status unknown";
                    return GenerateHTMLIndividualSocialHistoryRow(oc, localPerson, question, processedVal, htmlGenerationDetails);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Same free-text pattern; the amount text is compared as sent.
        /// </summary>
        private string ProcessTobaccoAmountPerDay(ObjectContext oc, Person localPerson, string tobaccoAmountPerDay, IcHtmlGenerationDetails htmlGenerationDetails)
        {
            string processedVal = string.Empty;

            if (!string.IsNullOrWhiteSpace(tobaccoAmountPerDay))
            {
                var question = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.TobaccoAmountPerDay)));
                if (question != null)
                {
                    processedVal = tobaccoAmountPerDay;
                    return GenerateHTMLIndividualSocialHistoryRow(oc, localPerson, question, processedVal, htmlGenerationDetails);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Same free-text pattern as the other string fields.
        /// </summary>
        private string ProcessTobaccoType(ObjectContext oc, Person localPerson, string tobaccoType, IcHtmlGenerationDetails htmlGenerationDetails)
        {
            string processedVal = string.Empty;

            if (!string.IsNullOrWhiteSpace(tobaccoType))
            {
                var question = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.TobaccoType)));
                if (question != null)
                {
                    processedVal = tobaccoType;
                    return GenerateHTMLIndividualSocialHistoryRow(oc, localPerson, question, processedVal, htmlGenerationDetails);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Count rule: positive values are always compared, zero is compared only against an
        /// existing stored answer, and negative values produce nothing. Example: 0 with stored "5"
        /// reports 5 to 0; 0 with no stored row reports nothing; 7 with stored "7" reports nothing.
        /// </summary>
        private string ProcessTobaccoYears(ObjectContext oc, Person localPerson, int tobaccoYears, IcHtmlGenerationDetails htmlGenerationDetails)
        {
            var question = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.TobaccoYears)));
            if (question != null)
            {
                var exists = GetPatientHistoryDetailRow(oc, localPerson, question.QuestionUid);

                if (tobaccoYears > 0 || (exists != null && tobaccoYears == 0))
                {
                    var processedVal = tobaccoYears.ToString();
                    return GenerateHTMLIndividualSocialHistoryRow(oc, localPerson, question, processedVal, htmlGenerationDetails);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Same count rule as ProcessTobaccoYears.
        /// </summary>
        private string ProcessTobaccoQuitAttempts(ObjectContext oc, Person localPerson, int tobaccoQuitAttempts, IcHtmlGenerationDetails htmlGenerationDetails)
        {
            var question = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.TobaccoQuitAttempts)));
            if (question != null)
            {
                var exists = GetPatientHistoryDetailRow(oc, localPerson, question.QuestionUid);

                if (tobaccoQuitAttempts > 0 || (exists != null && tobaccoQuitAttempts == 0))
                {
                    var processedVal = tobaccoQuitAttempts.ToString();
                    return GenerateHTMLIndividualSocialHistoryRow(oc, localPerson, question, processedVal, htmlGenerationDetails);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// DateTime.MinValue, which is also default(DateTime), marks the date as not sent. The date
        /// is shown with ToShortDateString in the current culture, so a stored answer written in
        /// another format is reported as a change.
        /// </summary>
        private string ProcessTobaccoStopDate(ObjectContext oc, Person localPerson, DateTime tobaccoStopDate, IcHtmlGenerationDetails htmlGenerationDetails)
        {
            string processedVal = string.Empty;

            if (tobaccoStopDate > DateTime.MinValue)
            {
                var question = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.TobaccoStopDate)));
                if (question != null)
                {
                    processedVal = tobaccoStopDate.ToShortDateString();
                    return GenerateHTMLIndividualSocialHistoryRow(oc, localPerson, question, processedVal, htmlGenerationDetails);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Same Yes/No rule: false is reported only when a stored answer exists.
        /// </summary>
        private string ProcessIsTobaccoPassiveSmoke(ObjectContext oc, Person localPerson, bool isTobaccoPassiveSmoke, IcHtmlGenerationDetails htmlGenerationDetails)
        {
            string processedVal = string.Empty;

            var question = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.IsTobaccoPassiveSmoke)));
            if (question != null)
            {
                var exists = GetPatientHistoryDetailRow(oc, localPerson, question.QuestionUid);

                if (isTobaccoPassiveSmoke || exists != null)
                {
                    processedVal = isTobaccoPassiveSmoke ? "Yes" : "No";
                    return GenerateHTMLIndividualSocialHistoryRow(oc, localPerson, question, processedVal, htmlGenerationDetails);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Same free-text pattern as the other string fields.
        /// </summary>
        private string ProcessBirthPlace(ObjectContext oc, Person localPerson, string birthPlace, IcHtmlGenerationDetails htmlGenerationDetails)
        {
            string processedVal = string.Empty;

            if (!string.IsNullOrWhiteSpace(birthPlace))
            {
                var question = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.BirthPlace)));
                if (question != null)
                {
                    processedVal = birthPlace;
                    return GenerateHTMLIndividualSocialHistoryRow(oc, localPerson, question, processedVal, htmlGenerationDetails);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Same count rule as ProcessTobaccoYears: zero only against a stored answer, negatives
        /// never.
        /// </summary>
        private string ProcessNumberOfSons(ObjectContext oc, Person localPerson, int numberOfSons, IcHtmlGenerationDetails htmlGenerationDetails)
        {
            var question = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.NumberOfSons)));
            if (question != null)
            {
                var exists = GetPatientHistoryDetailRow(oc, localPerson, question.QuestionUid);

                if (numberOfSons > 0 || (exists != null && numberOfSons == 0))
                {
                    var processedVal = numberOfSons.ToString();
                    return GenerateHTMLIndividualSocialHistoryRow(oc, localPerson, question, processedVal, htmlGenerationDetails);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Same count rule as ProcessNumberOfSons.
        /// </summary>
        private string ProcessNumberOfDaughters(ObjectContext oc, Person localPerson, int numberOfDaughters, IcHtmlGenerationDetails htmlGenerationDetails)
        {
            var question = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.NumberOfDaughters)));
            if (question != null)
            {
                var exists = GetPatientHistoryDetailRow(oc, localPerson, question.QuestionUid);

                if (numberOfDaughters > 0 || (exists != null && numberOfDaughters == 0))
                {
                    var processedVal = numberOfDaughters.ToString();
                    return GenerateHTMLIndividualSocialHistoryRow(oc, localPerson, question, processedVal, htmlGenerationDetails);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Reports the sum of sons and daughters, with no stored-row check. A row is produced when
        /// daughters is positive, or when sons is positive and daughters is not negative. Example:
        /// 2 sons and 1 daughter give "3"; 2 sons and 0 daughters give "2"; 0 and 0 give nothing,
        /// so a drop to no children is never reported.
        /// </summary>
        private string ProcessNumberOfChildren(ObjectContext oc, Person localPerson, int numberOfSons, int numberOfDaughters, IcHtmlGenerationDetails htmlGenerationDetails)
        {
            var question = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.NumberOfChildren)));
            if (question != null)
            {
                if (numberOfDaughters > 0 || (numberOfSons > 0 && numberOfSons >= 0 && numberOfDaughters >= 0))
                {
                    var processedVal = (numberOfSons + numberOfDaughters).ToString();
                    return GenerateHTMLIndividualSocialHistoryRow(oc, localPerson, question, processedVal, htmlGenerationDetails);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Same free-text pattern as the other string fields.
        /// </summary>
        private string ProcessOccupation(ObjectContext oc, Person localPerson, string occupation, IcHtmlGenerationDetails htmlGenerationDetails)
        {
            string processedVal = string.Empty;

            if (!string.IsNullOrWhiteSpace(occupation))
            {
                var question = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.Occupation)));
                if (question != null)
                {
                    processedVal = occupation;
                    return GenerateHTMLIndividualSocialHistoryRow(oc, localPerson, question, processedVal, htmlGenerationDetails);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Same free-text pattern; the parameter carries the DTO's MaritalStatus value.
        /// </summary>
        private string ProcessMaritalStatus(ObjectContext oc, Person localPerson, string martialStatus, IcHtmlGenerationDetails htmlGenerationDetails)
        {
            string processedVal = string.Empty;

            if (!string.IsNullOrWhiteSpace(martialStatus))
            {
                var question = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.MaritalStatus)));
                if (question != null)
                {
                    processedVal = martialStatus;
                    return GenerateHTMLIndividualSocialHistoryRow(oc, localPerson, question, processedVal, htmlGenerationDetails);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Same free-text pattern as the other string fields.
        /// </summary>
        private string ProcessEducationLevel(ObjectContext oc, Person localPerson, string educationLevel, IcHtmlGenerationDetails htmlGenerationDetails)
        {
            string processedVal = string.Empty;

            if (!string.IsNullOrWhiteSpace(educationLevel))
            {
                var question = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.EducationLevel)));
                if (question != null)
                {
                    processedVal = educationLevel;
                    return GenerateHTMLIndividualSocialHistoryRow(oc, localPerson, question, processedVal, htmlGenerationDetails);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Uses the same rule as alcohol use. When the flag is false, a stored answer other than
        /// "Retired" is kept, so any other stored employment wording suppresses the row. A stored
        /// "Retired" with false becomes "Not Retired" and is reported, while true always compares
        /// "Retired".
        /// </summary>
        private string ProcessIsRetired(ObjectContext oc, Person localPerson, bool isRetired, IcHtmlGenerationDetails htmlGenerationDetails)
        {
            string processedVal = string.Empty;

            var question = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.IsRetired)));
            if (question != null)
            {
                var exists = GetPatientHistoryDetailRow(oc, localPerson, question.QuestionUid);

                if (isRetired || exists != null)
                {
                    if (!isRetired && !string.IsNullOrEmpty(exists.AnswerName) && !exists.AnswerName.Trim().Equals("Retired"))
                        processedVal = exists.AnswerName;
                    else
                        processedVal = isRetired ? "Retired" : "Not Retired";

                    return GenerateHTMLIndividualSocialHistoryRow(oc, localPerson, question, processedVal, htmlGenerationDetails);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Same Yes/No rule. The flag comes from the DTO's IsHomeAlarmSmoke property.
        /// </summary>
        private string ProcessIsHomeAlarmCO(ObjectContext oc, Person localPerson, bool isHomeAlarmCO, IcHtmlGenerationDetails htmlGenerationDetails)
        {
            string processedVal = string.Empty;

            var question = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.IsHomeAlarmSmoke)));
            if (question != null)
            {
                var exists = GetPatientHistoryDetailRow(oc, localPerson, question.QuestionUid);

                if (isHomeAlarmCO || exists != null)
                {
                    processedVal = isHomeAlarmCO ? "Yes" : "No";
                    return GenerateHTMLIndividualSocialHistoryRow(oc, localPerson, question, processedVal, htmlGenerationDetails);
                }
            }
            return string.Empty;
        }
        #endregion

        #region Get Patient History Detail Rows
        /// <summary>
        /// Finds the newest stored answer for one question on the patient's history. The join
        /// restricts details to PatientHistory rows for this patient with no InactiveDate, and the
        /// main qualifier filters by question. Sorting RecordDateTime in descending order with a
        /// fetch limit of one leaves only the latest record. Returns null when nothing matches.
        /// </summary>
        private PatientHistoryDetail GetPatientHistoryDetailRow(ObjectContext oc, Person localPerson, Guid questionGuid)
        {
            // Qualifier applied to the joined PatientHistory: the predicate links each detail to
            // its parent history row.
            var qual1 = new FluentDynamicQualifier()
                .AppendPredicate("PatientHistory.PatientHistoryUid = PatientHistoryDetail.PatientHistoryUid")
                .AppendCondition("PatientUid", localPerson.PersonUid)
                .AppendCondition("InactiveDate", null);

            var qual = new FluentDynamicQualifier()
                .AppendCondition("QuestionUid", questionGuid);

            var spec = new FetchSpecification<PatientHistoryDetail>
            {
                Qualifier = qual.Qualifier,
                SortOrderings = new PropertyComparer[] { new PropertyComparer("RecordDateTime", SortDirection.Descending) },
                FetchLimit = 1,
                NoLock = true,
                Joins = new FetchSpecification.FetchSpecificationJoin[]
                {
                    new FetchSpecification.FetchSpecificationJoin("PatientHistory", qual1.Qualifier, false)
                }
            };

            // With FetchLimit 1 and the descending sort, the first element is the most recent
            // record for the question.
            List<PatientHistoryDetail> details = oc.GetObjects(spec).Cast<PatientHistoryDetail>().ToList();

            if (details == null || details.Count == 0)
            {
                return null;
            }

            return details[0];
        }
        #endregion

        #region Get List Question
        /// <summary>
        /// Loads the active ListQuestion with the given id. Every caller skips its field whenever
        /// this yields null.
        /// </summary>
        private ListQuestion GetListQuestion(ObjectContext oc, Guid questionUid)
        {
            ListQuestion entry =  null;

            entry = new ListQuestionFactory(oc).FindFirst(
                    "QuestionUid = {0} AND Inactive = {1}",
                    questionUid, false);

            return entry;
        }
        #endregion

        #region Utility Functions

        /// <summary>
        /// Maps a SocialHistoryUpdateDto property name, passed through nameof so renames stay in
        /// step, to the GUID of its history question. Several tobacco names share
        /// SocialHistory_TobaccoHistory, so they resolve to the same question. Names without a case
        /// return Guid.Empty, and every name passed from this class has a case.
        /// </summary>
        private Guid MapFromQuestionName(string questionName)
        {
            switch (questionName)
            {
                case nameof(SocialHistoryUpdateDto.ActivityListString):
                    return SystemGuid.SocialHistory_Question_ActivityDescription;

                case nameof(SocialHistoryUpdateDto.ActivityLevel):
                    return SystemGuid.SocialHistory_Question_ActivityLevel;

                case nameof(SocialHistoryUpdateDto.ExerciseFrequency):
                    return SystemGuid.SocialHistory_Question_ExerciseFrequency;

                case nameof(SocialHistoryUpdateDto.ExerciseHoursPerWeek):
                    return SystemGuid.SocialHistory_Question_ExerciseHoursPerWeek;

                case nameof(SocialHistoryUpdateDto.IsActivityHealthClubMember):
                    return SystemGuid.SocialHistory_Question_FitnessClubMembership;

                case nameof(SocialHistoryUpdateDto.IsAlcoholUse):
                    return SystemGuid.SocialHistory_Question_AlcoholHistory;

                case nameof(SocialHistoryUpdateDto.AlcoholStartAge):
                    return SystemGuid.SocialHistory_Question_AlcoholStartAge;

                case nameof(SocialHistoryUpdateDto.IsAlcoholFamilyProblem):
                    return SystemGuid.SocialHistory_Question_FamilyHistoryOfAlcoholism;

                case nameof(SocialHistoryUpdateDto.AlcoholFrequency):
                    return SystemGuid.SocialHistory_Question_FrequencyOfDrinks;

                case nameof(SocialHistoryUpdateDto.AlcoholType):
                    return SystemGuid.SocialHistory_Question_TypeOfAlcohol;

                case nameof(SocialHistoryUpdateDto.AlcoholAmountPerDay):
                    return SystemGuid.SocialHistory_Question_AlcoholAmountPerDay;

                case nameof(SocialHistoryUpdateDto.AlcoholLastTime):
                    return SystemGuid.SocialHistory_Question_LastAlcoholUse;

                case nameof(SocialHistoryUpdateDto.IsCaffeineUse):
                    return SystemGuid.SocialHistory_Question_CaffeineUse;

                case nameof(SocialHistoryUpdateDto.CaffeineAmountPerDay):
                    return SystemGuid.SocialHistory_Question_CaffeineAmountPerDay;

                case nameof(SocialHistoryUpdateDto.CaffeineType):
                    return SystemGuid.SocialHistory_Question_CaffeineTypes;

                case nameof(SocialHistoryUpdateDto.VendorTobaccoStatusMeaningfulUse):
                    return SystemGuid.SocialHistory_TobaccoHistory;

                case nameof(SocialHistoryUpdateDto.IsTobaccoUse):
                    return SystemGuid.SocialHistory_TobaccoHistory;

                case nameof(SocialHistoryUpdateDto.IsTobaccoUseEver):
                    return SystemGuid.SocialHistory_TobaccoHistory;

                case nameof(SocialHistoryUpdateDto.TobaccoAmountPerDay):
                    return SystemGuid.SocialHistory_Question_NumberOfCigarettesPerDay;

                case nameof(SocialHistoryUpdateDto.TobaccoType):
                    return SystemGuid.SocialHistory_Question_TypeOfTobacco;

                case nameof(SocialHistoryUpdateDto.TobaccoYears):
                    return SystemGuid.SocialHistory_Question_YearsUsingTobacco;

                case nameof(SocialHistoryUpdateDto.TobaccoQuitAttempts):
                    return SystemGuid.SocialHistory_Question_TobaccoQuitAttempts;

                case nameof(SocialHistoryUpdateDto.IsTobaccoStop):
                    return SystemGuid.SocialHistory_TobaccoHistory;

                case nameof(SocialHistoryUpdateDto.SmokerStatusSnowmed):
                    return SystemGuid.SocialHistory_TobaccoHistory;

                case nameof(SocialHistoryUpdateDto.TobaccoStopDate):
                    return SystemGuid.SocialHistory_Question_DateCeasedSmoking;

                case nameof(SocialHistoryUpdateDto.IsTobaccoPassiveSmoke):
                    return SystemGuid.SocialHistory_Question_SecondHandSmokeExposure;

                case nameof(SocialHistoryUpdateDto.BirthPlace):
                    return SystemGuid.SocialHistory_Question_Birthplace;

                case nameof(SocialHistoryUpdateDto.NumberOfSons):
                    return SystemGuid.SocialHistory_Question_NumberOfSons;

                case nameof(SocialHistoryUpdateDto.NumberOfDaughters):
                    return SystemGuid.SocialHistory_Question_NumberOfDaughters;

                case nameof(SocialHistoryUpdateDto.NumberOfChildren):
                    return SystemGuid.SocialHistory_Question_NumberOfChildren;

                case nameof(SocialHistoryUpdateDto.Occupation):
                    return SystemGuid.SocialHistory_Question_Occupation;

                case nameof(SocialHistoryUpdateDto.MaritalStatus):
                    return SystemGuid.HistoryGroup_SocialHistory_Question_MaritalStatus;

                case nameof(SocialHistoryUpdateDto.EducationLevel):
                    return SystemGuid.SocialHistory_Question_EducationLevel;

                // IsRetired resolves to the employment question; ProcessIsRetired keeps other
                // stored answers on that question.
                case nameof(SocialHistoryUpdateDto.IsRetired):
                    return SystemGuid.SocialHistory_Question_Employment;

                case nameof(SocialHistoryUpdateDto.IsHomeAlarmSmoke):
                    return SystemGuid.SocialHistory_Question_CarbonMonoxideDetector;

                default:
                    return Guid.Empty;

            }
        }

        /// <summary>
        /// Decides whether a tobacco status differs from the stored one, treating groups of
        /// wordings as equal. A blank value on either side counts as unchanged. For three incoming
        /// values, any stored answer from a listed set counts as a match, and all comparisons
        /// ignore case. Any other incoming value must match the stored text apart from case.
        /// </summary>
        protected bool TobaccoValueIsChanged(string localValue, string incomingValue)
        {
            if (string.IsNullOrWhiteSpace(localValue) || string.IsNullOrWhiteSpace(incomingValue))
            {
                return false;
            }

            // Example: incoming "Never smoker" against stored "Nonsmoker" returns false, so no row
            // is produced. Against stored "Former smoker" it returns true.
            if (incomingValue.Equals("Never smoker", StringComparison.OrdinalIgnoreCase))
            {
                if (localValue.Equals(incomingValue, StringComparison.OrdinalIgnoreCase) 
                    || localValue.Equals("Has never smoked or chewed tobacco", StringComparison.OrdinalIgnoreCase) 
                    || localValue.Equals("Nonsmoker", StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }

                return true;
            }

            // This is also the text produced by ProcessTobaccoHistory's flag path and by
            // GetSnomedTobaccoValue, so a stored "Currently smokes tobacco" is not reported as
            // different.
            if (incomingValue.Equals("Smoker, current status unknown", StringComparison.OrdinalIgnoreCase))
            {
                if (localValue.Equals(incomingValue, StringComparison.OrdinalIgnoreCase) 
                    || localValue.Equals("Currently smokes tobacco", StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }

                return true;
            }

            // Any of the three quit-interval answers counts as matching "Former smoker". The
            // reverse does not hold: incoming "Quit over 10 years ago" against stored "Former
            // smoker" falls through to the exact match below and returns true.
            if (incomingValue.Equals("Former smoker", StringComparison.OrdinalIgnoreCase))
            {
                if (localValue.Equals(incomingValue, StringComparison.OrdinalIgnoreCase) 
                    || localValue.Equals("Quit less than 5 years ago", StringComparison.OrdinalIgnoreCase)
                    || localValue.Equals("Quit less than 10 years ago", StringComparison.OrdinalIgnoreCase)
                    || localValue.Equals("Quit over 10 years ago", StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
                return true;
            }

            // Fallback comparison, exact apart from case. Example: "Current every day smoker"
            // against stored "Currently smokes tobacco" returns true.
            if (localValue.Equals(incomingValue, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Translates a coded smoking status into the answer text used by ProcessTobaccoHistory and
        /// TobaccoValueIsChanged. The switch matches the whole string, so a code with surrounding
        /// whitespace is not recognised. Unlisted codes are returned unchanged.
        /// </summary>
        protected string GetSnomedTobaccoValue(string tobaccoSnomedCode)
        {
            switch(tobaccoSnomedCode)
            {
                case "266919005"://Never smoker
                    return "Never smoker";
                case "77176002"://Smoker
                    return "Smoker, current status unknown";
                case "8517006"://Former smoker
                    return "Former smoker";
                case "428041000124106"://Current some days smoker
                    return "Current some days smoker";
                case "449868002"://Current every day smoker
                    return "Current every day smoker";
                case "266927001"://Unknown if ever smoked
                    return "Unknown if ever smoked";
                case "428061000124105"://Light tobacco smoker
                    return "Light tobacco smoker";
                case "428071000124103"://Heavy tobacco smoker
                    return "Heavy tobacco smoker";
                default:
                    return tobaccoSnomedCode;
            }
        }

        #endregion
    }
}
