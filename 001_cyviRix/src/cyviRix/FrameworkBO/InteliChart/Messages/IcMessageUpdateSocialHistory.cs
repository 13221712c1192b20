/*
 * Applies one incoming social-history update to a person's patient history, one question at a
 * time, and then saves everything with an audit entry. ApplyChanges calls one Process method per
 * DTO field. Each of these resolves its question through MapFromQuestionName and GetListQuestion,
 * turns the field into an answer name, and looks up a matching list answer. It then passes the
 * result to UpdateIndividualSocialHistoryRow; tobacco status uses its own copy of that logic.
 * Answers are versioned, not edited: a changed answer stamps the active PatientHistory inactive
 * and adds a new PatientHistory with one PatientHistoryDetail. All changes stay in the shared
 * ObjectContext until the single save call at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyviRix.FrameworkBO.Interfaces.Intelichart;
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Framework;

namespace cyviRix.FrameworkBO.InteliChart.Messages
{
    /// <summary>
    /// Implements the social-history variant of IIcMessageUpdate. It declares no fields, so each
    /// call works only through the ObjectContext, person and DTO passed in, and nothing carries
    /// over between calls.
    /// </summary>
    public class IcMessageUpdateSocialHistory : IIcMessageUpdate<SocialHistoryUpdateDto>
    {
        /// <summary>
        /// Returns false at once when either the person or the DTO is null. It also returns false
        /// for any exception thrown while processing or saving. It returns true only after
        /// SaveChangesWithAudit has returned, so callers cannot tell a rejected input from a failed
        /// save.
        /// </summary>
        public bool ApplyChanges(ObjectContext oc, Person localPerson, SocialHistoryUpdateDto updateDto)
        {
            try
            {
                if (localPerson == null || updateDto == null)
                {
                    return false;
                }

                // A CreateDate above DateTime.MinValue, the value of an unset DateTime, becomes
                // the timestamp for every inactivation and every new row in this message.
                // Otherwise the current UTC time is used. Either way, all versions written by one
                // message share a single timestamp, which lines up each old row's InactiveDate
                // with the new row's ActiveDate.
                DateTime effectiveSnapshotTime = updateDto.CreateDate > DateTime.MinValue ? updateDto.CreateDate : DateTime.UtcNow;

                // Each call below handles one question on its own. String fields that are blank
                // skip their question. Numeric fields skip when they are zero or negative, except
                // where a stored answer lets zero through. Boolean fields can only be skipped when
                // no earlier answer exists, because false is a real answer once something is
                // stored.
                ProcessActivityDescriptionList(oc, localPerson, updateDto.ActivityListString, effectiveSnapshotTime);
                ProcessActivityLevel(oc, localPerson, updateDto.ActivityLevel, effectiveSnapshotTime);
                ProcessExerciseFrequency(oc, localPerson, updateDto.ExerciseFrequency, effectiveSnapshotTime);
                ProcessExerciseHoursPerWeek(oc, localPerson, updateDto.ExerciseHoursPerWeek, effectiveSnapshotTime);
                ProcessIsActivityHealthClubMember(oc, localPerson, updateDto.IsActivityHealthClubMember, effectiveSnapshotTime);
                ProcessIsAlcoholUse(oc, localPerson, updateDto.IsAlcoholUse, effectiveSnapshotTime);
                ProcessAlcoholStartAge(oc, localPerson, updateDto.AlcoholStartAge, effectiveSnapshotTime);
                ProcessIsAlcoholFamilyProblem(oc, localPerson, updateDto.IsAlcoholFamilyProblem, effectiveSnapshotTime);
                ProcessAlcoholFrequency(oc, localPerson, updateDto.AlcoholFrequency, effectiveSnapshotTime);
                ProcessAlcoholType(oc, localPerson, updateDto.AlcoholType, effectiveSnapshotTime);
                ProcessAlcoholAmountPerDay(oc, localPerson, updateDto.AlcoholAmountPerDay, effectiveSnapshotTime);
                ProcessAlcoholLastTime(oc, localPerson, updateDto.AlcoholLastTime, effectiveSnapshotTime);
                ProcessIsCaffeineUse(oc, localPerson, updateDto.IsCaffeineUse, effectiveSnapshotTime);
                ProcessCaffeineAmountPerDay(oc, localPerson, updateDto.CaffeineAmountPerDay, effectiveSnapshotTime);
                ProcessCaffeineType(oc, localPerson, updateDto.CaffeineType, effectiveSnapshotTime);
                // One tobacco-status question takes three DTO inputs. The vendor string is
                // preferred, then the SNOMED code, then the bare boolean; see
                // ProcessTobaccoHistory for how each is applied.
                ProcessTobaccoHistory(oc, localPerson, updateDto.VendorTobaccoStatusMeaningfulUse, updateDto.SmokerStatusSnowmed, updateDto.IsTobaccoUse, effectiveSnapshotTime);
                ProcessTobaccoAmountPerDay(oc, localPerson, updateDto.TobaccoAmountPerDay, effectiveSnapshotTime);
                ProcessTobaccoType(oc, localPerson, updateDto.TobaccoType, effectiveSnapshotTime);
                ProcessTobaccoYears(oc, localPerson, updateDto.TobaccoYears, effectiveSnapshotTime);
                ProcessTobaccoQuitAttempts(oc, localPerson, updateDto.TobaccoQuitAttempts, effectiveSnapshotTime);
                ProcessTobaccoStopDate(oc, localPerson, updateDto.TobaccoStopDate, effectiveSnapshotTime);
                ProcessIsTobaccoPassiveSmoke(oc, localPerson, updateDto.IsTobaccoPassiveSmoke, effectiveSnapshotTime);
                ProcessNumberOfSons(oc, localPerson, updateDto.NumberOfSons, effectiveSnapshotTime);
                ProcessNumberOfDaughters(oc, localPerson, updateDto.NumberOfDaughters, effectiveSnapshotTime);
                // The children total is computed from the two raw DTO counts passed in here. It is
                // not read back from the rows written by the two calls above, so their skip rules
                // do not affect it.
                ProcessNumberOfChildren(oc, localPerson, updateDto.NumberOfSons, updateDto.NumberOfDaughters, effectiveSnapshotTime);
                ProcessBirthPlace(oc, localPerson, updateDto.BirthPlace, effectiveSnapshotTime);
                ProcessOccupation(oc, localPerson, updateDto.Occupation, effectiveSnapshotTime);
                ProcessMaritalStatus(oc, localPerson, updateDto.MaritalStatus, effectiveSnapshotTime);
                ProcessEducationLevel(oc, localPerson, updateDto.EducationLevel, effectiveSnapshotTime);
                ProcessIsRetired(oc, localPerson, updateDto.IsRetired, effectiveSnapshotTime);
                // The DTO's IsHomeAlarmSmoke value feeds this method. The method resolves its
                // question through MapFromQuestionName("IsHomeAlarmSmoke"), which returns the
                // carbon monoxide detector question GUID.
                ProcessIsHomeAlarmCO(oc, localPerson, updateDto.IsHomeAlarmSmoke, effectiveSnapshotTime);

                // This is the only save for the whole message, so every Process call above must
                // finish first. Rows created or inactivated earlier are only in the context until
                // this line runs.
                ObjectContextUtil.SaveChangesWithAudit(oc, "IcPolling", "Patient Social History Update");
                return true;
            }
            catch
            {
                // Any exception, from a lookup, a null dereference or the save, is swallowed here.
                // It is reported only as false, and no exception detail is kept.
                return false;
            }
        }

        /// <summary>
        /// Returns the most recent detail row for one question, or null when there is none. The
        /// detail's parent PatientHistory must belong to the person and have a null InactiveDate.
        /// The person and active-history conditions sit on the join to PatientHistory, while the
        /// question condition filters the detail rows themselves. Every Process method uses this
        /// result as "the current stored answer".
        /// </summary>
        private PatientHistoryDetail GetPatientHistoryDetailRow(ObjectContext oc, Person localPerson, Guid questionUid)
        {
            FluentDynamicQualifier qualifierForSocialHistory = new FluentDynamicQualifier()
                .AppendPredicate("PatientHistory.PatientHistoryUid = PatientHistoryDetail.PatientHistoryUid")
                .AppendCondition("PatientUid", localPerson.PersonUid)
                .AppendCondition("InactiveDate", null);

            FluentDynamicQualifier qualifierForQuestion = new FluentDynamicQualifier()
                .AppendCondition("QuestionUid", questionUid);

            // Sorting by RecordDateTime descending with FetchLimit 1 selects the latest answer
            // when several active histories hold the same question. NoLock asks for a read without
            // shared locks. The join's false flag is passed through as given.
            FetchSpecification<PatientHistoryDetail> fetchSpec = new FetchSpecification<PatientHistoryDetail>
            {
                Qualifier = qualifierForQuestion.Qualifier,
                SortOrderings = new[]
                {
                    new PropertyComparer(nameof(PatientHistoryDetail.RecordDateTime), SortDirection.Descending),
                },
                FetchLimit = 1,
                NoLock = true,
                Joins = new[]
                {
                    new FetchSpecification<PatientHistoryDetail>.FetchSpecificationJoin(
                        nameof(PatientHistoryDetail.PatientHistory),
                        qualifierForSocialHistory.Qualifier,
                        false),
                },
            };

            // GetObjects is called with the NoThrow rule. The null-or-empty check below then turns
            // "nothing found" into a null return, which callers treat as "no stored answer".
            List<PatientHistoryDetail> result = oc.GetObjects(fetchSpec, false, GetObjectsRules.NoThrow)
                .Cast<PatientHistoryDetail>()
                .ToList();

            if (result == null || result.Count == 0)
            {
                return null;
            }

            return result[0];
        }

        /// <summary>
        /// Writes a new answer version only when the stored answer differs or does not exist. Both
        /// values are lowercased before ValueIsChanged, so the comparison ignores case and
        /// surrounding whitespace. For example, stored "Yes" and new "yes" give no write. Stored
        /// "No" and new "Yes" inactivate the old history at recordDateTime and add a new history
        /// and detail. newAnswerName must not be null, because ToLower is called on it; every
        /// caller passes a non-blank value.
        /// </summary>
        private void UpdateIndividualSocialHistoryRow(
            ObjectContext oc,
            Person localPerson,
            ListQuestion question,
            string newAnswerName,
            ListAnswer newAnswer,
            DateTime recordDateTime)
        {
            PatientHistoryDetail localRow = GetPatientHistoryDetailRow(oc, localPerson, question.QuestionUid);

            if (localRow != null)
            {
                PatientHistory localHistory = localRow.PatientHistory;

                // if current value in PatientHistoryDetail is not empty and changed, then inactive current PatientHistory and create new PatientHistory and PatientHistoryDetail
                if (ValueIsChanged(localRow.AnswerName?.ToLower(), newAnswerName.ToLower()))
                {
                    // Setting InactiveDate on the old header removes it from the active-history
                    // condition in GetPatientHistoryDetailRow. This leaves only the new version to
                    // be found as current.
                    localHistory.InactiveDate = recordDateTime;

                    PatientHistory patientHistory = CreatePatientHistoryRow(oc, localPerson, recordDateTime);
                    PatientHistoryDetail patientHistoryDetail = CreatePatientHistoryDetailRow(oc, patientHistory.PatientHistoryUid, question, recordDateTime);

                    patientHistoryDetail.AnswerName = newAnswerName;
                    // A null newAnswer means the list had no match and no default was given. The
                    // text is still kept in AnswerName, but AnswerUid is left unset.
                    if (newAnswer != null)
                    {
                        patientHistoryDetail.AnswerUid = newAnswer.AnswerUid;
                    }
                }
            }
            else
            { // current value in PatientHistoryDetail is empty, then create new PatientHistory and PatientHistoryDetail
                // With no active stored answer for this question, the first version is created
                // without any comparison.
                PatientHistory patientHistory = CreatePatientHistoryRow(oc, localPerson, recordDateTime);
                PatientHistoryDetail patientHistoryDetail = CreatePatientHistoryDetailRow(oc, patientHistory.PatientHistoryUid, question, recordDateTime);

                patientHistoryDetail.AnswerName = newAnswerName;
                if (newAnswer != null)
                {
                    patientHistoryDetail.AnswerUid = newAnswer.AnswerUid;
                }
            }
        }

        /// <summary>
        /// Creates a new social-history PatientHistory header through a factory bound to the
        /// context. Each call makes a separate header, so every detail row written by this class
        /// has its own parent. The header is persisted only by the save in ApplyChanges.
        /// </summary>
        private PatientHistory CreatePatientHistoryRow(ObjectContext oc, Person localPerson, DateTime recordDateTime)
        {
            PatientHistoryFactory historyFactory = new PatientHistoryFactory(oc);
            // The group row supplies the display name and display order. When it is not found,
            // HistoryGroupUid is still set, but those two fields are left unset.
            ListHistoryGroup historyGroupSocialHistory = oc.GetObjectFromTable<ListHistoryGroup>(SystemGuid.HistoryGroupSocialHistory);

            PatientHistory localSocialHistory = historyFactory.CreateObject();
            localSocialHistory.PatientUid = localPerson.PersonUid;
            localSocialHistory.HistoryGroupUid = SystemGuid.HistoryGroupSocialHistory;
            if (historyGroupSocialHistory != null)
            {
                localSocialHistory.HistoryGroupName = historyGroupSocialHistory.EffectiveName;
                localSocialHistory.HistoryGroupDisplayOrder = historyGroupSocialHistory.EffectiveDisplayOrder;
            }

            // The header is marked as patient input. OriginCreateTime and ActiveDate both take the
            // record time, so a new version begins exactly when the version it replaces was
            // inactivated.
            localSocialHistory.IsPatientInput = true;
            localSocialHistory.OriginCreateTime = recordDateTime;
            localSocialHistory.ActiveDate = recordDateTime;

            return localSocialHistory;
        }

        /// <summary>
        /// Creates the detail row and copies the question's uid, name and display order onto it.
        /// The detail therefore carries those values itself. AnswerName and AnswerUid are left for
        /// the caller to fill in.
        /// </summary>
        private PatientHistoryDetail CreatePatientHistoryDetailRow(ObjectContext oc, Guid PatientHistoryUid, ListQuestion question, DateTime recordDateTime)
        {
            PatientHistoryDetailFactory historyDetailFactory = new PatientHistoryDetailFactory(oc);

            PatientHistoryDetail localSocialHistoryDetail = historyDetailFactory.CreateObject();
            localSocialHistoryDetail.PatientHistoryUid = PatientHistoryUid;
            localSocialHistoryDetail.RecordDateTime = recordDateTime;
            localSocialHistoryDetail.QuestionUid = question.QuestionUid;
            localSocialHistoryDetail.QuestionName = question.Name;
            localSocialHistoryDetail.QuestionDisplayOrder = question.DisplayOrder;

            return localSocialHistoryDetail;
        }

        /// <summary>
        /// Returns the first question with this uid that is not flagged Inactive, as found by
        /// FindFirst. Every Process method checks the result for null and skips its field when no
        /// question is returned.
        /// </summary>
        private ListQuestion GetListQuestion(ObjectContext oc, Guid questionUid)
        {
            ListQuestion activityDescriptionQuestion = null;
            ListQuestionFactory listQuestionFactory = new ListQuestionFactory(oc);
            activityDescriptionQuestion = listQuestionFactory.FindFirst(
                "QuestionUid = {0} AND Inactive = {1}",
                new object[] { questionUid, false });
            return activityDescriptionQuestion;
        }

        /// <summary>
        /// Scans every answer linked to the answer group and returns the first whose Name exactly
        /// equals answerName. If none matches, it falls back to the default answer uid when one is
        /// given and is not Guid.Empty. Otherwise it returns null. For example, "yes" does not
        /// match a listed "Yes", so the call returns the default answer or null.
        /// </summary>
        private ListAnswer GetListAnswer(ObjectContext oc, Guid answerGroupUid, string answerName, Guid? defaultGuidIfNotFound)
        {
            RelAnswerGroupAnswerFactory factory = new RelAnswerGroupAnswerFactory(oc);
            IEntityObjectList<RelAnswerGroupAnswer> result = factory.Find("AnswerGroupUid = {0}", new object[] { answerGroupUid });

            foreach (RelAnswerGroupAnswer row in result)
            {
                // string.Equals here is ordinal and case-sensitive, and neither side is trimmed.
                // Only an exact spelling links the answer.
                if (row.Answer.Name.Equals(answerName))
                {
                    return row.Answer;
                }
            }

            // Free-text, date and triple-text questions pass a generic default answer uid. This
            // lets values that match no list entry still get an AnswerUid, while the typed text
            // goes into AnswerName.
            if (defaultGuidIfNotFound != null && defaultGuidIfNotFound != Guid.Empty)
            {
                ListAnswerFactory answerFactory = new ListAnswerFactory(oc);
                ListAnswer defaultAnswer = answerFactory.FindFirst(
                    "AnswerUid = {0}",
                    new object[] { defaultGuidIfNotFound });
                return defaultAnswer;
            }

            return null;
        }

        /// <summary>
        /// Maps a DTO property name, mostly supplied through nameof, to its question GUID. Names
        /// not listed return Guid.Empty. Renaming a DTO property changes what nameof produces, so a
        /// matching case must exist here, or that field's question lookup gets Guid.Empty.
        /// </summary>
        private Guid MapFromQuestionName(string questionName)
        {
            Guid result;
            switch (questionName)
            {
                case "ActivityListString":
                    result = SystemGuid.SocialHistory_Question_ActivityDescription;
                    break;
                case "ActivityLevel":
                    result = SystemGuid.SocialHistory_Question_ActivityLevel;
                    break;
                case "ExerciseFrequency":
                    result = SystemGuid.SocialHistory_Question_ExerciseFrequency;
                    break;
                case "ExerciseHoursPerWeek":
                    result = SystemGuid.SocialHistory_Question_ExerciseHoursPerWeek;
                    break;
                case "IsActivityHealthClubMember":
                    result = SystemGuid.SocialHistory_Question_FitnessClubMembership;
                    break;
                case "IsAlcoholUse":
                    result = SystemGuid.SocialHistory_Question_AlcoholHistory;
                    break;
                case "AlcoholStartAge":
                    result = SystemGuid.SocialHistory_Question_AlcoholStartAge;
                    break;
                case "IsAlcoholFamilyProblem":
                    result = SystemGuid.SocialHistory_Question_FamilyHistoryOfAlcoholism;
                    break;
                case "AlcoholFrequency":
                    result = SystemGuid.SocialHistory_Question_FrequencyOfDrinks;
                    break;
                case "AlcoholType":
                    result = SystemGuid.SocialHistory_Question_TypeOfAlcohol;
                    break;
                case "AlcoholAmountPerDay":
                    result = SystemGuid.SocialHistory_Question_AlcoholAmountPerDay;
                    break;
                case "AlcoholLastTime":
                    result = SystemGuid.SocialHistory_Question_LastAlcoholUse;
                    break;
                case "IsCaffeineUse":
                    result = SystemGuid.SocialHistory_Question_CaffeineUse;
                    break;
                case "CaffeineAmountPerDay":
                    result = SystemGuid.SocialHistory_Question_CaffeineAmountPerDay;
                    break;
                case "CaffeineType":
                    result = SystemGuid.SocialHistory_Question_CaffeineTypes;
                    break;
                // Five names in this switch share the SocialHistory_TobaccoHistory question:
                // VendorTobaccoMeaningfulUse, IsTobaccoUse, IsTobaccoUseEver, IsTobaccoStop and
                // SmokerStatusSnowmed. A single stored answer therefore covers all of these
                // inputs.
                case "VendorTobaccoMeaningfulUse":
                    result = SystemGuid.SocialHistory_TobaccoHistory;
                    break;
                case "IsTobaccoUse":
                    result = SystemGuid.SocialHistory_TobaccoHistory;
                    break;
                case "IsTobaccoUseEver":
                    result = SystemGuid.SocialHistory_TobaccoHistory;
                    break;
                case "TobaccoAmountPerDay":
                    result = SystemGuid.SocialHistory_Question_NumberOfCigarettesPerDay;
                    break;
                case "TobaccoType":
                    result = SystemGuid.SocialHistory_Question_TypeOfTobacco;
                    break;
                case "TobaccoYears":
                    result = SystemGuid.SocialHistory_Question_YearsUsingTobacco;
                    break;
                case "TobaccoQuitAttempts":
                    result = SystemGuid.SocialHistory_Question_TobaccoQuitAttempts;
                    break;
                case "IsTobaccoStop":
                    result = SystemGuid.SocialHistory_TobaccoHistory;
                    break;
                case "SmokerStatusSnowmed":
                    result = SystemGuid.SocialHistory_TobaccoHistory;
                    break;
                case "TobaccoStopDate":
                    result = SystemGuid.SocialHistory_Question_DateCeasedSmoking;
                    break;
                case "IsTobaccoPassiveSmoke":
                    result = SystemGuid.SocialHistory_Question_SecondHandSmokeExposure;
                    break;
                case "BirthPlace":
                    result = SystemGuid.SocialHistory_Question_Birthplace;
                    break;
                case "NumberOfSons":
                    result = SystemGuid.SocialHistory_Question_NumberOfSons;
                    break;
                case "NumberOfDaughters":
                    result = SystemGuid.SocialHistory_Question_NumberOfDaughters;
                    break;
                case "NumberOfChildren":
                    result = SystemGuid.SocialHistory_Question_NumberOfChildren;
                    break;
                case "Occupation":
                    result = SystemGuid.SocialHistory_Question_Occupation;
                    break;
                case "MaritalStatus":
                    result = SystemGuid.HistoryGroup_SocialHistory_Question_MaritalStatus;
                    break;
                case "EducationLevel":
                    result = SystemGuid.SocialHistory_Question_EducationLevel;
                    break;
                case "IsRetired":
                    result = SystemGuid.SocialHistory_Question_Employment;
                    break;
                case "IsHomeAlarmSmoke":
                    result = SystemGuid.SocialHistory_Question_CarbonMonoxideDetector;
                    break;
                default:
                    result = Guid.Empty;
                    break;
            }

            return result;
        }
        /// <summary>
        /// Decides whether a tobacco status counts as changed. Unlike ValueIsChanged, a blank
        /// stored or incoming value returns false, so a blank stored answer is never replaced
        /// through this check. For three incoming values, a set of stored wordings counts as the
        /// same status. For example, incoming "Former smoker" with stored "Quit less than 10 years
        /// ago" gives false. Incoming "Nonsmoker" with stored "Never smoker" reaches the final
        /// comparison and gives true.
        /// </summary>
        protected bool TobaccoValueIsChanged(string localValue, string incomingValue)
        {
            if (string.IsNullOrWhiteSpace(localValue) || string.IsNullOrWhiteSpace(incomingValue))
            {
                return false;
            }

            // All comparisons in this method use OrdinalIgnoreCase without trimming. A stored
            // value with extra spaces does not match any equivalent wording.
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
            else if (incomingValue.Equals("Smoker, current status unknown", StringComparison.OrdinalIgnoreCase))
            {
                if (localValue.Equals(incomingValue, StringComparison.OrdinalIgnoreCase)
                    || localValue.Equals("Currently smokes tobacco", StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }

                return true;
            }
            else if (incomingValue.Equals("Former smoker", StringComparison.OrdinalIgnoreCase))
            {
                if (localValue.Equals(incomingValue, StringComparison.OrdinalIgnoreCase) || localValue.Equals("Quit less than 5 years ago", StringComparison.OrdinalIgnoreCase)
                || localValue.Equals("Quit less than 10 years ago", StringComparison.OrdinalIgnoreCase) || localValue.Equals("Quit over 10 years ago", StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }

                return true;
            }

            // Any other incoming value counts as unchanged only when it equals the stored value,
            // ignoring case.
            if (localValue.Equals(incomingValue, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Translates an exact code string into the display name listed for it. Any other input,
        /// including an unlisted code or a code with surrounding spaces, is returned unchanged and
        /// then used as the answer name as it stands.
        /// </summary>
        protected string GetSnomedTobaccoValue(string tobaccoSnomedCode)
        {
            string result = string.Empty;
            switch (tobaccoSnomedCode)
            {
                case "266919005":
                    result = "Never smoker";
                    break;
                case "77176002":
                    result = "Smoker, current status unknown";
                    break;
                case "8517006":
                    result = "Former smoker";
                    break;
                case "428041000124106":
                    result = "Current some days smoker";
                    break;
                case "449868002":
                    result = "Current every day smoker";
                    break;
                case "266927001":
                    result = "Unknown if ever smoked";
                    break;
                case "428061000124105":
                    result = "Light tobacco smoker";
                    break;
                case "428071000124103":
                    result = "Heavy tobacco smoker";
                    break;
                default:
                    result = tobaccoSnomedCode;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Reports a change in these cases: both values blank gives false; a blank stored value
        /// with a non-blank incoming value gives true; otherwise the trimmed values are compared
        /// ordinally. For example, stored "5 " and incoming "5" give false. Stored "" and incoming
        /// "Yes" give true.
        /// </summary>
        private bool ValueIsChanged(string localValue, string incomingValue)
        {
            if (string.IsNullOrWhiteSpace(localValue) && string.IsNullOrWhiteSpace(incomingValue))
            {
                return false;
            }

            // incomingValue?.Trim() tolerates a null incoming value. Equals(null) is false, so a
            // non-blank stored value paired with a null incoming value counts as changed.
            if (string.IsNullOrWhiteSpace(localValue) || !localValue.Trim().Equals(incomingValue?.Trim()))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A blank list skips the question. Text that matches no list answer is linked to the
        /// generic triple-text default answer.
        /// </summary>
        private void ProcessActivityDescriptionList(ObjectContext oc, Person localPerson, string activityDescriptionList, DateTime recordDateTime)
        {
            if (!string.IsNullOrWhiteSpace(activityDescriptionList))
            {
                ListQuestion activityDescriptionQuestion = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.ActivityListString)));
                if (activityDescriptionQuestion != null)
                {
                    string answerName = activityDescriptionList;
                    ListAnswer listAnswer = GetListAnswer(oc, activityDescriptionQuestion.AnswerGroupUid, answerName, SystemGuid.HistoryGroup_Generic_Answer_TripleText);
                    UpdateIndividualSocialHistoryRow(oc, localPerson, activityDescriptionQuestion, answerName, listAnswer, recordDateTime);
                }
            }
        }

        /// <summary>
        /// Uses the same string pattern as the other list questions, but with no default answer
        /// uid. An unmatched value is stored with AnswerName only.
        /// </summary>
        private void ProcessActivityLevel(ObjectContext oc, Person localPerson, string activityLevel, DateTime recordDateTime)
        {
            if (!string.IsNullOrWhiteSpace(activityLevel))
            {
                ListQuestion activityLevelQuestion = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.ActivityLevel)));
                if (activityLevelQuestion != null)
                {
                    string answerName = activityLevel;
                    ListAnswer listAnswer = GetListAnswer(oc, activityLevelQuestion.AnswerGroupUid, answerName, null);
                    UpdateIndividualSocialHistoryRow(oc, localPerson, activityLevelQuestion, answerName, listAnswer, recordDateTime);
                }
            }
        }

        private void ProcessExerciseFrequency(ObjectContext oc, Person localPerson, string exerciseFrequency, DateTime recordDateTime)
        {
            if (!string.IsNullOrWhiteSpace(exerciseFrequency))
            {
                ListQuestion exerciseFrequencyQuestion = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.ExerciseFrequency)));
                if (exerciseFrequencyQuestion != null)
                {
                    string answerName = exerciseFrequency;
                    ListAnswer listAnswer = GetListAnswer(oc, exerciseFrequencyQuestion.AnswerGroupUid, answerName, null);
                    UpdateIndividualSocialHistoryRow(oc, localPerson, exerciseFrequencyQuestion, answerName, listAnswer, recordDateTime);
                }
            }
        }

        /// <summary>
        /// Hours per week is free text. An unmatched value links to the generic free-text answer,
        /// and the DTO string is stored exactly as received.
        /// </summary>
        private void ProcessExerciseHoursPerWeek(ObjectContext oc, Person localPerson, string exerciseHoursPerWeek, DateTime recordDateTime)
        {
            if (!string.IsNullOrWhiteSpace(exerciseHoursPerWeek))
            {
                ListQuestion exerciseHoursPerWeekQuestion = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.ExerciseHoursPerWeek)));
                if (exerciseHoursPerWeekQuestion != null)
                {
                    string answerName = exerciseHoursPerWeek;
                    ListAnswer listAnswer = GetListAnswer(oc, exerciseHoursPerWeekQuestion.AnswerGroupUid, answerName, SystemGuid.HistoryGroup_Generic_FreeText);
                    UpdateIndividualSocialHistoryRow(oc, localPerson, exerciseHoursPerWeekQuestion, answerName, listAnswer, recordDateTime);
                }
            }
        }

        /// <summary>
        /// The stored row is fetched first so that false writes "No" only when some answer already
        /// exists. With no prior answer, a false flag writes nothing. For example, true with no row
        /// creates "Yes", and false with a stored "Yes" creates a new "No" version.
        /// </summary>
        private void ProcessIsActivityHealthClubMember(ObjectContext oc, Person localPerson, bool isActivityHealthClubMember, DateTime recordDateTime)
        {
            ListQuestion isActivityHealthClubMemberQuestion = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.IsActivityHealthClubMember)));
            if (isActivityHealthClubMemberQuestion != null)
            {
                PatientHistoryDetail localRow = GetPatientHistoryDetailRow(oc, localPerson, isActivityHealthClubMemberQuestion.QuestionUid);

                if (isActivityHealthClubMember || localRow != null)
                {
                    string answerName = isActivityHealthClubMember ? "Yes" : "No";
                    ListAnswer listAnswer = GetListAnswer(oc, isActivityHealthClubMemberQuestion.AnswerGroupUid, answerName, null);
                    UpdateIndividualSocialHistoryRow(oc, localPerson, isActivityHealthClubMemberQuestion, answerName, listAnswer, recordDateTime);
                }
            }
        }

        private void ProcessIsAlcoholUse(ObjectContext oc, Person localPerson, bool isAlcoholUse, DateTime recordDateTime)
        {
            ListQuestion isAlcoholUseQuestion = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.IsAlcoholUse)));
            if (isAlcoholUseQuestion != null)
            {
                PatientHistoryDetail localRow = GetPatientHistoryDetailRow(oc, localPerson, isAlcoholUseQuestion.QuestionUid);

                if (isAlcoholUse || localRow != null)
                {
                    // When the incoming flag is false and the stored answer is non-empty and not
                    // exactly "Currently drinks alcohol" after trimming, the stored answer is
                    // reused. ValueIsChanged then sees no change and nothing is written. Otherwise
                    // the flag picks one of the two fixed answers. The leading !isAlcoholUse test
                    // means localRow is read only when the outer condition already guarantees it
                    // is not null.
                    string answerName = 
                        !isAlcoholUse && !string.IsNullOrEmpty(localRow.AnswerName) &&
                        !localRow.AnswerName.Trim().Equals("Currently drinks alcohol")
                            ? localRow.AnswerName
                            : (isAlcoholUse ? "Currently drinks alcohol" : "Does not currently drink alcohol");
                    ListAnswer listAnswer = GetListAnswer(oc, isAlcoholUseQuestion.AnswerGroupUid, answerName, null);
                    UpdateIndividualSocialHistoryRow(oc, localPerson, isAlcoholUseQuestion, answerName, listAnswer, recordDateTime);
                }
            }
        }

        private void ProcessIsAlcoholFamilyProblem(ObjectContext oc, Person localPerson, bool isAlcoholFamilyProblem, DateTime recordDateTime)
        {
            ListQuestion isAlcoholFamilyProblemQuestion = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.IsAlcoholFamilyProblem)));
            if (isAlcoholFamilyProblemQuestion != null)
            {
                PatientHistoryDetail localRow = GetPatientHistoryDetailRow(oc, localPerson, isAlcoholFamilyProblemQuestion.QuestionUid);

                if (isAlcoholFamilyProblem || localRow != null)
                {
                    string answerName = isAlcoholFamilyProblem ? "Yes" : "No";
                    ListAnswer listAnswer = GetListAnswer(oc, isAlcoholFamilyProblemQuestion.AnswerGroupUid, answerName, null);
                    UpdateIndividualSocialHistoryRow(oc, localPerson, isAlcoholFamilyProblemQuestion, answerName, listAnswer, recordDateTime);
                }
            }
        }

        /// <summary>
        /// Frequency must match a list answer to get an AnswerUid, because no default uid is
        /// passed.
        /// </summary>
        private void ProcessAlcoholFrequency(ObjectContext oc, Person localPerson, string alcoholFrequency, DateTime recordDateTime)
        {
            if (!string.IsNullOrWhiteSpace(alcoholFrequency))
            {
                ListQuestion alcoholFrequencyQuestion = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.AlcoholFrequency)));
                if (alcoholFrequencyQuestion != null)
                {
                    string answerName = alcoholFrequency;
                    ListAnswer listAnswer = GetListAnswer(oc, alcoholFrequencyQuestion.AnswerGroupUid, answerName, null);
                    UpdateIndividualSocialHistoryRow(oc, localPerson, alcoholFrequencyQuestion, answerName, listAnswer, recordDateTime);
                }
            }
        }

        private void ProcessAlcoholType(ObjectContext oc, Person localPerson, string alcoholType, DateTime recordDateTime)
        {
            if (!string.IsNullOrWhiteSpace(alcoholType))
            {
                ListQuestion alcoholTypeQuestion = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.AlcoholType)));
                if (alcoholTypeQuestion != null)
                {
                    string answerName = alcoholType;
                    // Alcohol type is free text, with the generic free-text answer as fallback.
                    ListAnswer listAnswer = GetListAnswer(oc, alcoholTypeQuestion.AnswerGroupUid, answerName, SystemGuid.HistoryGroup_Generic_FreeText);
                    UpdateIndividualSocialHistoryRow(oc, localPerson, alcoholTypeQuestion, answerName, listAnswer, recordDateTime);
                }
            }
        }

        private void ProcessAlcoholAmountPerDay(ObjectContext oc, Person localPerson, string alcoholAmountPerDay, DateTime recordDateTime)
        {
            if (!string.IsNullOrWhiteSpace(alcoholAmountPerDay))
            {
                ListQuestion alcoholAmountPerDayQuestion = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.AlcoholAmountPerDay)));
                if (alcoholAmountPerDayQuestion != null)
                {
                    string answerName = alcoholAmountPerDay;
                    // Amount per day is stored as the DTO string, with the generic free-text
                    // answer as fallback.
                    ListAnswer listAnswer = GetListAnswer(oc, alcoholAmountPerDayQuestion.AnswerGroupUid, answerName, SystemGuid.HistoryGroup_Generic_FreeText);
                    UpdateIndividualSocialHistoryRow(oc, localPerson, alcoholAmountPerDayQuestion, answerName, listAnswer, recordDateTime);
                }
            }
        }

        /// <summary>
        /// A start age of zero or below counts as absent. Such a value never writes or clears the
        /// stored answer. A positive age is stored as its decimal string, for example 16 becomes
        /// "16".
        /// </summary>
        private void ProcessAlcoholStartAge(ObjectContext oc, Person localPerson, int alcoholStartAge, DateTime recordDateTime)
        {
            if (alcoholStartAge > 0)
            {
                ListQuestion alcoholStartAgeQuestion = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.AlcoholStartAge)));
                if (alcoholStartAgeQuestion != null)
                {
                    string answerName = alcoholStartAge.ToString();
                    ListAnswer listAnswer = GetListAnswer(oc, alcoholStartAgeQuestion.AnswerGroupUid, answerName, SystemGuid.HistoryGroup_Generic_FreeText);
                    UpdateIndividualSocialHistoryRow(oc, localPerson, alcoholStartAgeQuestion, answerName, listAnswer, recordDateTime);
                }
            }
        }

        private void ProcessAlcoholLastTime(ObjectContext oc, Person localPerson, string alcoholLastTime, DateTime recordDateTime)
        {
            if (!string.IsNullOrWhiteSpace(alcoholLastTime))
            {
                ListQuestion alcoholLastTimeQuestion = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.AlcoholLastTime)));
                if (alcoholLastTimeQuestion != null)
                {
                    // The value is already a string, so ToString returns it unchanged.
                    // DateTime.TryParse uses the current culture. When it succeeds,
                    // ToShortDateString keeps only the date part in the current culture's short
                    // format. Text that does not parse is stored as given, with the date answer as
                    // fallback.
                    string answerName = alcoholLastTime.ToString();
                    DateTime lastTimeAlcoholUsed;
                    if (DateTime.TryParse(answerName, out lastTimeAlcoholUsed))
                    {
                        answerName = lastTimeAlcoholUsed.ToShortDateString();
                    }

                    ListAnswer listAnswer = GetListAnswer(oc, alcoholLastTimeQuestion.AnswerGroupUid, answerName, SystemGuid.HistoryGroup_TimeFrame_Answer_Date);
                    UpdateIndividualSocialHistoryRow(oc, localPerson, alcoholLastTimeQuestion, answerName, listAnswer, recordDateTime);
                }
            }
        }

        /// <summary>
        /// Caffeine use follows the boolean pattern: "Yes" whenever true, and "No" only when an
        /// answer is already stored.
        /// </summary>
        private void ProcessIsCaffeineUse(ObjectContext oc, Person localPerson, bool isCaffeineUse, DateTime recordDateTime)
        {
            ListQuestion isCaffeineUseQuestion = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.IsCaffeineUse)));
            if (isCaffeineUseQuestion != null)
            {
                PatientHistoryDetail localRow = GetPatientHistoryDetailRow(oc, localPerson, isCaffeineUseQuestion.QuestionUid);

                if (isCaffeineUse || localRow != null)
                {
                    string answerName = isCaffeineUse ? "Yes" : "No";
                    ListAnswer listAnswer = GetListAnswer(oc, isCaffeineUseQuestion.AnswerGroupUid, answerName, null);
                    UpdateIndividualSocialHistoryRow(oc, localPerson, isCaffeineUseQuestion, answerName, listAnswer, recordDateTime);
                }
            }
        }

        private void ProcessCaffeineType(ObjectContext oc, Person localPerson, string caffeineType, DateTime recordDateTime)
        {
            if (!string.IsNullOrWhiteSpace(caffeineType))
            {
                ListQuestion caffeineTypeQuestion = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.CaffeineType)));
                if (caffeineTypeQuestion != null)
                {
                    string answerName = caffeineType;
                    // Caffeine type is free text, with the generic free-text answer as fallback.
                    ListAnswer listAnswer = GetListAnswer(oc, caffeineTypeQuestion.AnswerGroupUid, answerName, SystemGuid.HistoryGroup_Generic_FreeText);
                    UpdateIndividualSocialHistoryRow(oc, localPerson, caffeineTypeQuestion, answerName, listAnswer, recordDateTime);
                }
            }
        }

        private void ProcessCaffeineAmountPerDay(ObjectContext oc, Person localPerson, string caffeineAmountPerDay, DateTime recordDateTime)
        {
            if (!string.IsNullOrWhiteSpace(caffeineAmountPerDay))
            {
                ListQuestion caffeineAmountPerDayQuestion = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.CaffeineAmountPerDay)));
                if (caffeineAmountPerDayQuestion != null)
                {
                    string answerName = caffeineAmountPerDay;
                    // Caffeine amount is free text and follows the same fallback as the other
                    // free-text fields.
                    ListAnswer listAnswer = GetListAnswer(oc, caffeineAmountPerDayQuestion.AnswerGroupUid, answerName, SystemGuid.HistoryGroup_Generic_FreeText);
                    UpdateIndividualSocialHistoryRow(oc, localPerson, caffeineAmountPerDayQuestion, answerName, listAnswer, recordDateTime);
                }
            }
        }

        /// <summary>
        /// Writes the tobacco-status answer from the first usable source. A non-blank vendor string
        /// is used as it stands. Otherwise a SNOMED code is translated by GetSnomedTobaccoValue.
        /// Otherwise the boolean applies: always when an answer is stored, and only when true if
        /// none is. The stored row is fetched once, up front, for all branches.
        /// TobaccoValueIsChanged decides changes, so equivalent wordings and blank stored answers
        /// do not produce new versions.
        /// </summary>
        private void ProcessTobaccoHistory(ObjectContext oc, Person localPerson, string vendorTobaccoStatusMeaningfulUse, string snomedSmokerStatus, bool isTobaccoUse, DateTime recordDateTime)
        {
            ListQuestion isTobaccoUseQuestion = GetListQuestion(oc, MapFromQuestionName("VendorTobaccoMeaningfulUse"));
            if (isTobaccoUseQuestion != null)
            {
                PatientHistoryDetail localRow = GetPatientHistoryDetailRow(oc, localPerson, isTobaccoUseQuestion.QuestionUid);

                if (!string.IsNullOrWhiteSpace(vendorTobaccoStatusMeaningfulUse))
                {
                    // In the vendor branch the string is not translated. Only an exact list-name
                    // match gives it an AnswerUid.
                    string answerName = vendorTobaccoStatusMeaningfulUse;
                    ListAnswer listAnswer = GetListAnswer(oc, isTobaccoUseQuestion.AnswerGroupUid, answerName, null);

                    if (localRow != null)
                    {
                        PatientHistory localHistory = localRow.PatientHistory;

                        // if current value in PatientHistoryDetail is not empty and changed, then inactive current PatientHistory and create new PatientHistory and PatientHistoryDetail
                        if (TobaccoValueIsChanged(localRow.AnswerName, answerName))
                        {
                            localHistory.InactiveDate = recordDateTime;

                            // Changing the status inactivates the old header and creates a new
                            // header and detail at the same record time, the same as
                            // UpdateIndividualSocialHistoryRow.
                            PatientHistory patientHistory = CreatePatientHistoryRow(oc, localPerson, recordDateTime);
                            PatientHistoryDetail patientHistoryDetail = CreatePatientHistoryDetailRow(oc, patientHistory.PatientHistoryUid, isTobaccoUseQuestion, recordDateTime);

                            patientHistoryDetail.AnswerName = answerName;
                            if (listAnswer != null)
                            {
                                patientHistoryDetail.AnswerUid = listAnswer.AnswerUid;
                            }
                        }
                    }
                    else
                    { // current value in PatientHistoryDetail is empty, then create new PatientHistory and PatientHistoryDetail
                        PatientHistory patientHistory = CreatePatientHistoryRow(oc, localPerson, recordDateTime);
                        PatientHistoryDetail patientHistoryDetail = CreatePatientHistoryDetailRow(oc, patientHistory.PatientHistoryUid, isTobaccoUseQuestion, recordDateTime);

                        patientHistoryDetail.AnswerName = answerName;
                        if (listAnswer != null)
                        {
                            patientHistoryDetail.AnswerUid = listAnswer.AnswerUid;
                        }
                    }
                }
                else if (!string.IsNullOrWhiteSpace(snomedSmokerStatus))
                {
                    // An unlisted code passes through GetSnomedTobaccoValue unchanged and becomes
                    // the answer name itself.
                    string answerName = GetSnomedTobaccoValue(snomedSmokerStatus);
                    ListAnswer listAnswer = GetListAnswer(oc, isTobaccoUseQuestion.AnswerGroupUid, answerName, null);

                    if (localRow != null)
                    {
                        PatientHistory localHistory = localRow.PatientHistory;

                        // if current value in PatientHistoryDetail is not empty and changed, then inactive current PatientHistory and create new PatientHistory and PatientHistoryDetail
                        if (TobaccoValueIsChanged(localRow.AnswerName, answerName))
                        {
                            localHistory.InactiveDate = recordDateTime;

                            PatientHistory patientHistory = CreatePatientHistoryRow(oc, localPerson, recordDateTime);
                            PatientHistoryDetail patientHistoryDetail = CreatePatientHistoryDetailRow(oc, patientHistory.PatientHistoryUid, isTobaccoUseQuestion, recordDateTime);

                            patientHistoryDetail.AnswerName = answerName;
                            if (listAnswer != null)
                            {
                                patientHistoryDetail.AnswerUid = listAnswer.AnswerUid;
                            }
                        }
                    }
                    else if (!answerName.Equals("Unknown if ever smoked", StringComparison.OrdinalIgnoreCase))
                    { // current value in PatientHistoryDetail is empty, then create new PatientHistory and PatientHistoryDetail
                        // This is reached only when nothing is stored and the translated code is
                        // not "Unknown if ever smoked". An unknown-status code can update a stored
                        // answer but never creates the first one.
                        PatientHistory patientHistory = CreatePatientHistoryRow(oc, localPerson, recordDateTime);
                        PatientHistoryDetail patientHistoryDetail = CreatePatientHistoryDetailRow(oc, patientHistory.PatientHistoryUid, isTobaccoUseQuestion, recordDateTime);

                        patientHistoryDetail.AnswerName = answerName;
                        if (listAnswer != null)
                        {
                            patientHistoryDetail.AnswerUid = listAnswer.AnswerUid;
                        }
                    }
                }
                else if (localRow != null)
                {
                    // With a stored answer, the flag maps to "Smoker, current status unknown" or
                    // "Nonsmoker". For example, stored "Currently smokes tobacco" with true counts
                    // as the same and writes nothing. Stored "Never smoker" with false is compared
                    // directly against "Nonsmoker", counts as changed, and creates a "Nonsmoker"
                    // version.
                    string answerName = isTobaccoUse ? "Smoker, current status unknown" : "Nonsmoker";
                    ListAnswer listAnswer = GetListAnswer(oc, isTobaccoUseQuestion.AnswerGroupUid, answerName, null);
                    PatientHistory localHistory = localRow.PatientHistory;

                    // if current value in PatientHistoryDetail is not empty and changed, then inactive current PatientHistory and create new PatientHistory and PatientHistoryDetail
                    if (TobaccoValueIsChanged(localRow.AnswerName, answerName))
                    {
                        localHistory.InactiveDate = recordDateTime;

                        PatientHistory patientHistory = CreatePatientHistoryRow(oc, localPerson, recordDateTime);
                        PatientHistoryDetail patientHistoryDetail = CreatePatientHistoryDetailRow(oc, patientHistory.PatientHistoryUid, isTobaccoUseQuestion, recordDateTime);

                        patientHistoryDetail.AnswerName = answerName;
                        if (listAnswer != null)
                        {
                            patientHistoryDetail.AnswerUid = listAnswer.AnswerUid;
                        }
                    }
                }
                else if (isTobaccoUse)
                { // current value in PatientHistoryDetail is empty, then create new PatientHistory and PatientHistoryDetail
                    // With nothing stored, only a true flag creates the first answer; a false flag
                    // with no stored answer writes nothing.
                    string answerName = "Smoker, current status unknown";
                    ListAnswer listAnswer = GetListAnswer(oc, isTobaccoUseQuestion.AnswerGroupUid, answerName, null);
                    PatientHistory patientHistory = CreatePatientHistoryRow(oc, localPerson, recordDateTime);
                    PatientHistoryDetail patientHistoryDetail = CreatePatientHistoryDetailRow(oc, patientHistory.PatientHistoryUid, isTobaccoUseQuestion, recordDateTime);

                    patientHistoryDetail.AnswerName = answerName;
                    if (listAnswer != null)
                    {
                        patientHistoryDetail.AnswerUid = listAnswer.AnswerUid;
                    }
                }
            }
        }

        private void ProcessTobaccoAmountPerDay(ObjectContext oc, Person localPerson, string tobaccoAmountPerDay, DateTime recordDateTime)
        {
            if (!string.IsNullOrWhiteSpace(tobaccoAmountPerDay))
            {
                ListQuestion tobaccoAmountPerDayQuestion = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.TobaccoAmountPerDay)));
                if (tobaccoAmountPerDayQuestion != null)
                {
                    string answerName = tobaccoAmountPerDay;
                    // Amount per day is free text, with the generic free-text answer as fallback.
                    ListAnswer listAnswer = GetListAnswer(oc, tobaccoAmountPerDayQuestion.AnswerGroupUid, answerName, SystemGuid.HistoryGroup_Generic_FreeText);
                    UpdateIndividualSocialHistoryRow(oc, localPerson, tobaccoAmountPerDayQuestion, answerName, listAnswer, recordDateTime);
                }
            }
        }

        private void ProcessTobaccoType(ObjectContext oc, Person localPerson, string tobaccoType, DateTime recordDateTime)
        {
            if (!string.IsNullOrWhiteSpace(tobaccoType))
            {
                ListQuestion tobaccoTypeQuestion = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.TobaccoType)));
                if (tobaccoTypeQuestion != null)
                {
                    string answerName = tobaccoType;
                    // Tobacco type is free text and follows the same fallback.
                    ListAnswer listAnswer = GetListAnswer(oc, tobaccoTypeQuestion.AnswerGroupUid, answerName, SystemGuid.HistoryGroup_Generic_FreeText);
                    UpdateIndividualSocialHistoryRow(oc, localPerson, tobaccoTypeQuestion, answerName, listAnswer, recordDateTime);
                }
            }
        }

        /// <summary>
        /// A positive year count is always processed. Zero is processed only when an answer is
        /// already stored, so zero can overwrite but never create. Negative values are ignored. For
        /// example, stored "4" with incoming 0 writes a "0" version.
        /// </summary>
        private void ProcessTobaccoYears(ObjectContext oc, Person localPerson, int tobaccoYears, DateTime recordDateTime)
        {
            ListQuestion tobaccoYearsQuestion = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.TobaccoYears)));
            if (tobaccoYearsQuestion != null)
            {
                PatientHistoryDetail localRow = GetPatientHistoryDetailRow(oc, localPerson, tobaccoYearsQuestion.QuestionUid);

                if ((tobaccoYears > 0) || (localRow != null && tobaccoYears == 0))
                {
                    string answerName = tobaccoYears.ToString();
                    ListAnswer listAnswer = GetListAnswer(oc, tobaccoYearsQuestion.AnswerGroupUid, answerName, SystemGuid.HistoryGroup_Generic_FreeText);
                    UpdateIndividualSocialHistoryRow(oc, localPerson, tobaccoYearsQuestion, answerName, listAnswer, recordDateTime);
                }
            }
        }

        /// <summary>
        /// Quit attempts follow the same integer rule as tobacco years: positive always, zero only
        /// over a stored answer, negative never.
        /// </summary>
        private void ProcessTobaccoQuitAttempts(ObjectContext oc, Person localPerson, int tobaccoQuitAttempts, DateTime recordDateTime)
        {
            ListQuestion tobaccoQuitAttemptsQuestion = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.TobaccoQuitAttempts)));
            if (tobaccoQuitAttemptsQuestion != null)
            {
                PatientHistoryDetail localRow = GetPatientHistoryDetailRow(oc, localPerson, tobaccoQuitAttemptsQuestion.QuestionUid);

                if ((tobaccoQuitAttempts > 0) || (localRow != null && tobaccoQuitAttempts == 0))
                {
                    string answerName = tobaccoQuitAttempts.ToString();
                    ListAnswer listAnswer = GetListAnswer(oc, tobaccoQuitAttemptsQuestion.AnswerGroupUid, answerName, SystemGuid.HistoryGroup_Generic_FreeText);
                    UpdateIndividualSocialHistoryRow(oc, localPerson, tobaccoQuitAttemptsQuestion, answerName, listAnswer, recordDateTime);
                }
            }
        }

        /// <summary>
        /// An unset stop date (DateTime.MinValue) is skipped. A set date is stored as its
        /// current-culture short date string, so any time of day is dropped before the comparison.
        /// </summary>
        private void ProcessTobaccoStopDate(ObjectContext oc, Person localPerson, DateTime tobaccoStopDate, DateTime recordDateTime)
        {
            if (tobaccoStopDate > DateTime.MinValue)
            {
                ListQuestion tobaccoStopDateQuestion = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.TobaccoStopDate)));
                if (tobaccoStopDateQuestion != null)
                {
                    string answerName = tobaccoStopDate.ToShortDateString();
                    ListAnswer listAnswer = GetListAnswer(oc, tobaccoStopDateQuestion.AnswerGroupUid, answerName, SystemGuid.HistoryGroup_TimeFrame_Answer_Date);
                    UpdateIndividualSocialHistoryRow(oc, localPerson, tobaccoStopDateQuestion, answerName, listAnswer, recordDateTime);
                }
            }
        }

        /// <summary>
        /// Passive smoke follows the boolean pattern: "Yes" whenever true, and "No" only over a
        /// stored answer.
        /// </summary>
        private void ProcessIsTobaccoPassiveSmoke(ObjectContext oc, Person localPerson, bool isTobaccoPassiveSmoke, DateTime recordDateTime)
        {
            ListQuestion isTobaccoPassiveSmokeQuestion = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.IsTobaccoPassiveSmoke)));
            if (isTobaccoPassiveSmokeQuestion != null)
            {
                PatientHistoryDetail localRow = GetPatientHistoryDetailRow(oc, localPerson, isTobaccoPassiveSmokeQuestion.QuestionUid);

                if (isTobaccoPassiveSmoke || localRow != null)
                {
                    string answerName = isTobaccoPassiveSmoke ? "Yes" : "No";
                    ListAnswer listAnswer = GetListAnswer(oc, isTobaccoPassiveSmokeQuestion.AnswerGroupUid, answerName, null);
                    UpdateIndividualSocialHistoryRow(oc, localPerson, isTobaccoPassiveSmokeQuestion, answerName, listAnswer, recordDateTime);
                }
            }
        }

        /// <summary>
        /// Birthplace is free text, with the generic free-text answer as fallback.
        /// </summary>
        private void ProcessBirthPlace(ObjectContext oc, Person localPerson, string birthPlace, DateTime recordDateTime)
        {
            if (!string.IsNullOrWhiteSpace(birthPlace))
            {
                ListQuestion birthPlaceQuestion = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.BirthPlace)));
                if (birthPlaceQuestion != null)
                {
                    string answerName = birthPlace;
                    ListAnswer listAnswer = GetListAnswer(oc, birthPlaceQuestion.AnswerGroupUid, answerName, SystemGuid.HistoryGroup_Generic_FreeText);
                    UpdateIndividualSocialHistoryRow(oc, localPerson, birthPlaceQuestion, answerName, listAnswer, recordDateTime);
                }
            }
        }

        /// <summary>
        /// Sons follow the integer rule: positive always, zero only when an answer is stored,
        /// negative never.
        /// </summary>
        private void ProcessNumberOfSons(ObjectContext oc, Person localPerson, int numberOfSons, DateTime recordDateTime)
        {
            ListQuestion numberOfSonsQuestion = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.NumberOfSons)));
            if (numberOfSonsQuestion != null)
            {
                PatientHistoryDetail localRow = GetPatientHistoryDetailRow(oc, localPerson, numberOfSonsQuestion.QuestionUid);

                if ((numberOfSons > 0) || (localRow != null && numberOfSons == 0))
                {
                    string answerName = numberOfSons.ToString();
                    ListAnswer listAnswer = GetListAnswer(oc, numberOfSonsQuestion.AnswerGroupUid, answerName, SystemGuid.HistoryGroup_Generic_FreeText);
                    UpdateIndividualSocialHistoryRow(oc, localPerson, numberOfSonsQuestion, answerName, listAnswer, recordDateTime);
                }
            }
        }

        /// <summary>
        /// Daughters follow the same integer rule as sons, checked against this question's own
        /// stored answer.
        /// </summary>
        private void ProcessNumberOfDaughters(ObjectContext oc, Person localPerson, int numberOfDaughters, DateTime recordDateTime)
        {
            ListQuestion numberOfDaughtersQuestion = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.NumberOfDaughters)));
            if (numberOfDaughtersQuestion != null)
            {
                PatientHistoryDetail localRow = GetPatientHistoryDetailRow(oc, localPerson, numberOfDaughtersQuestion.QuestionUid);

                if ((numberOfDaughters > 0) || (localRow != null && numberOfDaughters == 0))
                {
                    string answerName = numberOfDaughters.ToString();
                    ListAnswer listAnswer = GetListAnswer(oc, numberOfDaughtersQuestion.AnswerGroupUid, answerName, SystemGuid.HistoryGroup_Generic_FreeText);
                    UpdateIndividualSocialHistoryRow(oc, localPerson, numberOfDaughtersQuestion, answerName, listAnswer, recordDateTime);
                }
            }
        }

        /// <summary>
        /// Writes the sum of the two counts when daughters is positive, or when sons is positive
        /// and daughters is not negative. For example, 2 sons and 1 daughter store "3". Unlike the
        /// separate son and daughter questions, no stored row is read here, so a total of zero is
        /// never written, even over an earlier answer.
        /// </summary>
        private void ProcessNumberOfChildren(ObjectContext oc, Person localPerson, int numberOfSons, int numberOfDaughters, DateTime recordDateTime)
        {
            ListQuestion numberOfChildrenQuestion = GetListQuestion(oc, MapFromQuestionName("NumberOfChildren"));
            if (numberOfChildrenQuestion != null)
            {
                if ((numberOfDaughters > 0) || (numberOfSons > 0 && numberOfSons >= 0 && numberOfDaughters >= 0))
                {
                    string answerName = (numberOfSons + numberOfDaughters).ToString();
                    ListAnswer listAnswer = GetListAnswer(oc, numberOfChildrenQuestion.AnswerGroupUid, answerName, SystemGuid.HistoryGroup_Generic_FreeText);
                    UpdateIndividualSocialHistoryRow(oc, localPerson, numberOfChildrenQuestion, answerName, listAnswer, recordDateTime);
                }
            }
        }

        /// <summary>
        /// Occupation is free text, with the generic free-text answer as fallback.
        /// </summary>
        private void ProcessOccupation(ObjectContext oc, Person localPerson, string occupation, DateTime recordDateTime)
        {
            if (!string.IsNullOrWhiteSpace(occupation))
            {
                ListQuestion occupationQuestion = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.Occupation)));
                if (occupationQuestion != null)
                {
                    string answerName = occupation;
                    ListAnswer listAnswer = GetListAnswer(oc, occupationQuestion.AnswerGroupUid, answerName, SystemGuid.HistoryGroup_Generic_FreeText);
                    UpdateIndividualSocialHistoryRow(oc, localPerson, occupationQuestion, answerName, listAnswer, recordDateTime);
                }
            }
        }

        /// <summary>
        /// Marital status has no default answer uid. Only an exact list-name match gets an
        /// AnswerUid.
        /// </summary>
        private void ProcessMaritalStatus(ObjectContext oc, Person localPerson, string martialStatus, DateTime recordDateTime)
        {
            if (!string.IsNullOrWhiteSpace(martialStatus))
            {
                ListQuestion martialStatusQuestion = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.MaritalStatus)));
                if (martialStatusQuestion != null)
                {
                    string answerName = martialStatus;
                    ListAnswer listAnswer = GetListAnswer(oc, martialStatusQuestion.AnswerGroupUid, answerName, null);
                    UpdateIndividualSocialHistoryRow(oc, localPerson, martialStatusQuestion, answerName, listAnswer, recordDateTime);
                }
            }
        }

        /// <summary>
        /// Education level likewise needs an exact list-name match to get an AnswerUid.
        /// </summary>
        private void ProcessEducationLevel(ObjectContext oc, Person localPerson, string educationLevel, DateTime recordDateTime)
        {
            if (!string.IsNullOrWhiteSpace(educationLevel))
            {
                ListQuestion educationLevelQuestion = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.EducationLevel)));
                if (educationLevelQuestion != null)
                {
                    string answerName = educationLevel;
                    ListAnswer listAnswer = GetListAnswer(oc, educationLevelQuestion.AnswerGroupUid, answerName, null);
                    UpdateIndividualSocialHistoryRow(oc, localPerson, educationLevelQuestion, answerName, listAnswer, recordDateTime);
                }
            }
        }

        private void ProcessIsRetired(ObjectContext oc, Person localPerson, bool isRetired, DateTime recordDateTime)
        {
            ListQuestion isRetiredQuestion = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.IsRetired)));
            if (isRetiredQuestion != null)
            {
                PatientHistoryDetail localRow = GetPatientHistoryDetailRow(oc, localPerson, isRetiredQuestion.QuestionUid);

                if (isRetired || localRow != null)
                {
                    // When the flag is false and the stored answer is non-empty and not exactly
                    // "Retired" after trimming, the stored answer is reused, so nothing changes.
                    // For example, stored "Retired" with false writes "Not Retired", while any
                    // other stored wording stays as it is. localRow is read only when the outer
                    // condition guarantees it exists.
                    string answerName =
                        !isRetired && !string.IsNullOrEmpty(localRow.AnswerName) &&
                        !localRow.AnswerName.Trim().Equals("Retired")
                            ? localRow.AnswerName
                            : (isRetired ? "Retired" : "Not Retired");
                    ListAnswer listAnswer = GetListAnswer(oc, isRetiredQuestion.AnswerGroupUid, answerName, null);
                    UpdateIndividualSocialHistoryRow(oc, localPerson, isRetiredQuestion, answerName, listAnswer, recordDateTime);
                }
            }
        }

        /// <summary>
        /// Follows the boolean pattern for the question resolved from the name "IsHomeAlarmSmoke":
        /// "Yes" whenever true, and "No" only over a stored answer.
        /// </summary>
        private void ProcessIsHomeAlarmCO(ObjectContext oc, Person localPerson, bool isHomeAlarmCO, DateTime recordDateTime)
        {
            ListQuestion isHomeAlarmCOQuestion = GetListQuestion(oc, MapFromQuestionName(nameof(SocialHistoryUpdateDto.IsHomeAlarmSmoke)));
            if (isHomeAlarmCOQuestion != null)
            {
                PatientHistoryDetail localRow = GetPatientHistoryDetailRow(oc, localPerson, isHomeAlarmCOQuestion.QuestionUid);

                if (isHomeAlarmCO || localRow != null)
                {
                    string answerName = isHomeAlarmCO ? "Yes" : "No";
                    ListAnswer listAnswer = GetListAnswer(oc, isHomeAlarmCOQuestion.AnswerGroupUid, answerName, null);
                    UpdateIndividualSocialHistoryRow(oc, localPerson, isHomeAlarmCOQuestion, answerName, listAnswer, recordDateTime);
                }
            }
        }
    }
}
