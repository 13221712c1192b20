/*
 * Prepares and applies the discontinue and cancel actions for a patient's prescribed medication.
 * MapRelPatientMedication turns a patient medication record into a DTO: it fills the description,
 * dates and provider, site and pharmacy ids with fallbacks, then replaces the eligibility flags
 * with the results of CanDiscontinueRxMedication and the prescribe service's cancel check.
 * DiscontinueRxMedication runs the same discontinue check and throws if it fails. It then writes
 * the end date, reason, visit link and full-text note onto the sig, and for a reaction reason may
 * add a drug-allergy history entry. GetAuthorizedPrescribersThatHaveCancelCapabilities narrows the
 * sig writer's prescribers to those whose directory rows have cancel enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AppService.Core.Models.Common;
using AppService.Core.Models.FNC.Rx;
using AppService.Core.Models.Medication;
using AppService.Frameworks.Core.Extensions;
using Neo.Core;
using Neo.Core.Qualifiers;
using cyviRix.Framework.Exceptions;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Util.RxFDB;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Rx
{
    public class RxDiscontinueCancelService : IRxDiscontinueCancelService
    {
        private readonly IDrugCommonUtility _drugCommonUtility;
        private readonly ISigwriterService _sigwriterService;
        private readonly Services.NCPDP.IPrescribeService _prescribeService;

        /// <summary>
        /// The utility, sig writer and prescribe service are the only state the service holds, and
        /// every public method reads from them instead of from stored records.
        /// </summary>
        public RxDiscontinueCancelService(IDrugCommonUtility drugCommonUtility, ISigwriterService sigwriterService, Services.NCPDP.IPrescribeService prescribeService)
        {
            _drugCommonUtility = drugCommonUtility;
            _sigwriterService = sigwriterService;
            _prescribeService = prescribeService;
        }

        /// <summary>The service as the e-prescribing utility creates it, from the sig writer only.</summary>
        public RxDiscontinueCancelService(ISigwriterService sigwriterService)
            : this(new FNC.DrugCommonUtility(), sigwriterService, new Services.NCPDP.PrescribeService())
        {
        }

        public string FormatPatientMedicationDescription(RelPatientMedication relPatientMedication)
        {
            // The text starts from the utility's instruction string for the sig, then adds the
            // sample note and the D/C reason. For example, "Take 1 tablet" with a sample and the
            // comment "rash" becomes "Take 1 tablet; Sample was given - D/C reason:rash".
            var description = _drugCommonUtility.GetMedicationInstruction(relPatientMedication.MedicationSIG, 0, true);
            if (relPatientMedication.MedicationSIG != null && relPatientMedication.MedicationSIG.IsSampleGiven)
            {
                description += "; Sample was given";                    
            }

            if (relPatientMedication.DCReasonComment().Length > 0)
            {
                // A refilled reason has its comment appended with no label, while every other
                // reason gets the " - D/C reason:" prefix.
                if (relPatientMedication.MedicationSIG.DiscontinueReasonUid ==
                    SystemGuid.DiscontinueReason_Refilled)
                {
                    description += relPatientMedication.DCReasonComment();
                }
                else
                {
                    description += " - D/C reason:";
                    description += relPatientMedication.DCReasonComment();
                }
            }

            return description;
        }

        public DateTime GetMedicationStartDate(RelPatientMedication source)
        {
            // Formatting to a short date string and parsing it back drops the time of day, so a
            // start at 14:30 becomes midnight of that day. A null start date falls back to
            // yesterday by the UTC clock.
            var result = source.OverallStartDate != (NeoDate)NeoDate.Null ? DateTime.Parse(source.OverallStartDate.DateTime.ToShortDateString()) : DateTime.Parse(DateTime.UtcNow.AddDays(-1).ToShortDateString());
            return result;
        }

        public RxHistoryDiscontinueCancelItemDto MapRelPatientMedication(RelPatientMedication source, Visit visit)
        {
            // A null source yields a null DTO rather than an exception.
            if (source == null)
            {
                return null;
            }

            // Provider id comes first from DataXML, then from the sig, then from the linked visit.
            // The supervising provider is the DataXML value if set. Otherwise it is Guid.Empty
            // when DataXML names a provider, so that provider does not inherit the visit's
            // supervisor, and only then the visit's value. Site and pharmacy ids prefer DataXML
            // and fall back to the visit and the sig respectively.
            var destination = new RxHistoryDiscontinueCancelItemDto
            {
                Description = FormatPatientMedicationDescription(source),
                DrugName = ((MedicationSIG)source.MedicationSIG)?.DrugName,
                IsDrugOnPatientAllergyList = false,
                StartDate = GetMedicationStartDate(source),
                StopDate = source.OverallStopDate != (NeoDate)NeoDate.Null ? DateTime.Parse(source.OverallStopDate.DateTime.ToShortDateString()) : DateTime.Parse(DateTime.UtcNow.AddDays(-1).ToShortDateString()),
                RelPatientMedicationId = source.RelPatientMedicationUid,
                DiscontinueReasonId = ((MedicationSIG)source.MedicationSIG)?.DiscontinueReasonUid ?? Guid.Empty,
                DiscontinueReasonComment = GetDiscontinueReasonComment(source),
                CanDiscontinulanleRiation = !(source.OverallStopDate != (NeoDate)NeoDate.Null && source.OverallStopDate <= (NeoDate)DateTime.Today),
                DiscontinulanleRiationErrors = new List<string>(),
                CanCancelMedication = source.RelVisitMedication != null,
                CancelMedicationErrors = new List<string>(),
                ProviderId = source.DataXML.ProviderUid == Guid.Empty ? (((MedicationSIG)source.MedicationSIG)?.ProviderUid ?? ((RelVisitMedication)source.RelVisitMedication)?.Visit?.ProviderUid) : source.DataXML.ProviderUid,
                SupervisingProviderId = source.DataXML.SupervisingProviderUid != Guid.Empty ? source.DataXML.SupervisingProviderUid : (source.DataXML.ProviderUid != Guid.Empty ? Guid.Empty : ((RelVisitMedication)source.RelVisitMedication)?.Visit?.SupervisingProviderUid),
                ServiceSiteId =  source.DataXML.ServiceSiteUid != Guid.Empty ? source.DataXML.ServiceSiteUid : ((RelVisitMedication)source.RelVisitMedication)?.Visit?.ServiceSiteUid,
                PharmacyId = source.DataXML.PharmacyUid != Guid.Empty ? source.DataXML.PharmacyUid : ((MedicationSIG)source.MedicationSIG)?.PharmacyUid,
                Pharmacy = (source.RelVisitMedication != null && source.RelVisitMedication.Pharmacy != null) ? source.RelVisitMedication.Pharmacy.Map<PharmacyDto>() : new PharmacyDto()
            };

            // This overwrites the CanDiscontinulanleRiation and DiscontinulanleRiationErrors set in
            // the initializer, so the status and rights checks decide the final values.
            destination.CanDiscontinulanleRiation = CanDiscontinueRxMedication(source, visit, out var pharmacyDiscontinueErrors);
            destination.DiscontinulanleRiationErrors = pharmacyDiscontinueErrors;

            // Cancel eligibility and its messages come from the prescribe service, which replaces
            // the initializer's simple check for a linked visit medication.
            destination.CanCancelMedication = _prescribeService.CanCancelRxMedication(source, out var pharmacyCancelErrors);
            destination.CancelMedicationErrors = pharmacyCancelErrors;            

            destination.CancelMedicationIsSelectedByDefault = false;
            // When the medication can be discontinued and no reason is chosen yet, a stop date is
            // proposed. That date is the start date if the start is today or later, otherwise
            // yesterday. A start three days ahead gives stop equal to start, and a start last
            // month gives yesterday.
            if (destination.CanDiscontinulanleRiation)
            {
                if (destination.DiscontinueReasonId == Guid.Empty)
                {
                    destination.StopDate = DateTime.Parse(destination.StartDate.ToShortDateString()) >= DateTime.Parse(DateTime.UtcNow.ToShortDateString())
                        ? DateTime.Parse(destination.StartDate.ToShortDateString())
                        : DateTime.Parse(DateTime.UtcNow.AddDays(-1).ToShortDateString());
                }                
            }

            // Only calendar days are compared, so a medication starting today is not counted as a
            // future start.
            destination.IsFutureStartDate = DateTime.Parse(destination.StartDate.ToShortDateString()) > DateTime.Parse(DateTime.UtcNow.ToShortDateString());

            return destination;
        }

        private string GetDiscontinueReasonComment(RelPatientMedication rpm)
        {
            // Returns an empty string when there is no sig or no reason id. Unlike the description
            // text, the refilled case here carries a leading space before the comment.
            StringBuilder strDisconReasonComment = new StringBuilder();
            if (rpm.MedicationSIG != null && rpm.MedicationSIG.DiscontinueReasonUid != Guid.Empty)
            {
                if (rpm.MedicationSIG.DiscontinueReasonUid == SystemGuid.DiscontinueReason_Refilled)
                {
                    strDisconReasonComment.AppendFormat(" {0}", rpm.DCReasonComment());
                }
                else
                {
                    strDisconReasonComment.AppendFormat(" - D/C reason:{0}", rpm.DCReasonComment());
                }
            }
            return strDisconReasonComment.ToString();
        }

        public bool CanDiscontinueRxMedicationValidateInputParams(DateTime startDate, DateTime? endDate, Guid? discontinueReasonId, List<string> errors)
        {
            // A null list is replaced by a local one, so the caller then gets only the boolean and
            // never sees the messages.
            if (errors is null)
            {
                errors = new List<string>();
            }

            if (endDate.HasValue)
            {
                // Only the date parts are compared, so a stop date on the same day as the start
                // passes. Only a stop date on an earlier day adds the error.
                if (DateTime.Compare(DateTime.Parse(startDate.ToShortDateString()), DateTime.Parse(endDate.Value.ToShortDateString())) > 0)
                {
                    errors.Add("StopDate cannot come before the StartDate.");
                }
            }

            // Only a missing reason fails here. A reason of Guid.Empty still counts as present.
            if (!discontinueReasonId.HasValue)
            {
                errors.Add("Please select a discontinue reason.");
            }

            // The result reflects every entry in the list, so a caller's list that already holds
            // messages makes this return false even when both inputs are valid.
            return !errors.Any();
        }

        public bool CanDiscontinueRxMedication(RelPatientMedication relPatientMedication, Visit visit, out List<string> errors)
        {
            errors = new List<string>();
            // Status is judged as of today unless a saved visit (non-empty id) is given, in which
            // case the visit date is used.
            var visitDate = (NeoDate)DateTime.Today;
            if (visit != null && visit.VisitUid != Guid.Empty)
            {
                visitDate = visit.VisitDate;
            }

            var medicationStatus = relPatientMedication.MedicationSIG.GetMedicationStatus((DateTime)visitDate);
            // Only Current and Expired pass without an error, and any status value not named here
            // adds none either. Every other named status adds exactly one message.
            switch (medicationStatus)
            {
                case MedicationStatus.Unknown:
                    errors.Add(
                        "Discontinue Rx is not available.  The medication’s status is unknown or cannot be determined.");
                    break;
                case MedicationStatus.History:
                    errors.Add(
                        "Discontinue Rx is not available.  The medication was entered in the history. It is not associated with a visit note and prescription.");
                    break;
                case MedicationStatus.Current:
                    break;
                case MedicationStatus.Inactive:
                    errors.Add("Discontinue Rx is not available.  The medication is inactive.");
                    break;
                case MedicationStatus.Refill:
                    errors.Add("Discontinue Rx is not available.  A refill for this medication has already been ordered.");
                    break;
                case MedicationStatus.Discontinued:
                    errors.Add("Discontinue Rx is not available.  This medication has already been discontinued.");
                    break;
                case MedicationStatus.Deleted:
                    errors.Add("Discontinue Rx is not available.  This medication has already been deleted.");
                    break;
                case MedicationStatus.Expired:
                    break;
            }

            // The rights check runs only after the status passes, so the list holds at most one
            // message and a status error hides a missing right.
            if (!errors.Any())
            {
                if (!_sigwriterService.HasRxDiscontinueRights())
                {
                    errors.Add("User does not have permission rights to discontinue medications");
                }
            }

            return !errors.Any();
        }

        public List<Provider> GetAuthorizedPrescribersThatHaveCancelCapabilities(ObjectContext oc)
        {            
            var providers = new List<Provider>();
            // Only prescribers the sig writer authorizes for the Rx writer are considered. An
            // empty list skips the directory query and returns an empty list.
            var authorizedPrescribers = _sigwriterService.GetAuthorizedPrescriberList(oc, SigWriterType.RxWriter);
            if (authorizedPrescribers.Any())
            {
                providers = authorizedPrescribers.OrderBy(x => x.Person.LastName).ThenBy(x => x.Person.FirstName).ToList();
                providers = GetPrescribersThatHaveCancelCapabilities(oc, providers);
            }

            // The sort is repeated because the filtered list comes back in directory fetch order,
            // not in the order it was given.
            return providers.OrderBy(x => x.Person.LastName).ThenBy(x => x.Person.FirstName).ToList();
        }

        private List<Provider> GetPrescribersThatHaveCancelCapabilities(ObjectContext oc, List<Provider> providers)
        {
            List<Provider> cancelCapablePrescriberList = new List<Provider>();

            // The provider conditions go into one Or group, joined by And to the IsCancelRxEnabled
            // condition, restricting the fetch to directory rows of the given providers.
            var providerQual = new DynamicQualifier();
            // The query has the form IsCancelRxEnabled = true AND (ProviderUid = id1 OR
            // ProviderUid = id2 ...), with one OR term per provider.
            providerQual.AppendCondition("BusinessObject.IsCancelRxEnabled", true);
            providerQual.BeginGroupCondition(DynamicQualifier.ConjunctorType.Or);
            foreach (Provider p in providers)
            {
                providerQual.AppendCondition("ProviderUid", p.PersonUid);
            }
            providerQual.EndGroupCondition();

            FetchSpecification spec = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(ProviderDirectory), true));
            spec.Qualifier = providerQual.Qualifer;
            spec.NoLock = true;

            IEntityObjectList<ProviderDirectory> providerDirectories = oc.GetObjects<ProviderDirectory>(spec);
            foreach (var providerDirectoryItem in providerDirectories)
            {
                // get provider object
                Provider providerObj = providers.FirstOrDefault(x => x.PersonUid == providerDirectoryItem.ProviderUid);
                // Several directory rows for one provider still add that provider only once.
                if (providerObj != null && !cancelCapablePrescriberList.Contains(providerObj))
                {
                    cancelCapablePrescriberList.Add(providerObj);
                }
            }

            return cancelCapablePrescriberList;
        }

        public void DiscontinueRxMedication(ObjectContext oc, RelPatientMedication relPatientMedication, Visit visit, Guid discontinueReasonId, string discontinueText, DateTime discontinueEndDate, List<DrugReactionDto> drugReactions, string drugReactionText)
        {
            // The same status and rights check used for display is enforced here, and any failure
            // becomes a DeveloperException listing all messages joined by "; ".
            var canDiscontinue = CanDiscontinueRxMedication(relPatientMedication, visit, out var errors);
            if (!canDiscontinue)
            {
                throw new DeveloperException("DiscontinueRx does not validate: " + string.Join("; ", errors) + "; ");
            }

            var newScriptFDBMNID = 0;
            var newScriptFDBMNName = string.Empty;
            _sigwriterService.SetEndDate(relPatientMedication.MedicationSIG, discontinueEndDate);
            relPatientMedication.Notes = discontinueText;
            relPatientMedication.MedicationSIG.DiscontinueReasonUid = discontinueReasonId;
            // A saved visit links the discontinue to that visit and its date. Otherwise the visit
            // id is cleared and the record date is the local current time.
            if (visit != null && visit.VisitUid != Guid.Empty)
            {
                relPatientMedication.MedicationSIG.VisitUid = visit.VisitUid;
                relPatientMedication.MedicationSIG.DiscontinueRecordDate = visit.VisitDate;
            }
            else
            {
                relPatientMedication.MedicationSIG.VisitUid = Guid.Empty;
                relPatientMedication.MedicationSIG.DiscontinueRecordDate = DateTime.Now;
            }

            //store drug name & d/c reason in full text
            if (relPatientMedication.MedicationSIG.IsDBNullValue("FullTextSIG"))
            {
                // An empty full text is seeded from Name, or from DrugName when Name is null,
                // before the reason is appended. If both are null, the suffix is appended to a
                // null value.
                if (!relPatientMedication.MedicationSIG.IsDBNullValue("Name"))
                    relPatientMedication.MedicationSIG.FullTextSIG = relPatientMedication.MedicationSIG.Name;
                else if (!relPatientMedication.MedicationSIG.IsDBNullValue("DrugName"))
                    relPatientMedication.MedicationSIG.FullTextSIG = relPatientMedication.MedicationSIG.DrugName;
            }

            // The suffix is appended on every call, giving for example "X; D/C Reason: " plus the
            // reason's name, or "X; D/C Reason: (none)" when the reason id is empty.
            relPatientMedication.MedicationSIG.FullTextSIG =
                relPatientMedication.MedicationSIG.FullTextSIG + "; D/C Reason: ";
            if (relPatientMedication.MedicationSIG.DiscontinueReasonUid != Guid.Empty)
                relPatientMedication.MedicationSIG.FullTextSIG =
                    relPatientMedication.MedicationSIG.FullTextSIG
                    + relPatientMedication.MedicationSIG.DiscontinueReason.Name;
            else
                relPatientMedication.MedicationSIG.FullTextSIG = relPatientMedication.MedicationSIG.FullTextSIG + "(none)";

            // for discontinue due to drug reaction case, let's add it to allergy list
            if (relPatientMedication.MedicationSIG != null && relPatientMedication.MedicationSIG.FirstSIGDetail is not null)
            {
                // The drug id is read only when the sig has a first detail. A database null
                // becomes 0, and 0 then skips the allergy step below.
                newScriptFDBMNID = relPatientMedication.MedicationSIG.IsDBNullValue("FDB_MNID")
                        ? 0
                        : relPatientMedication.MedicationSIG.FDB_MNID;
                newScriptFDBMNName = relPatientMedication.MedicationSIG.DrugName;
            }

            // An allergy entry is attempted only when all three hold: a positive drug id, a
            // non-empty drug name and the reaction discontinue reason.
            if (newScriptFDBMNID > 0
                && !string.IsNullOrEmpty(newScriptFDBMNName))
            {
                if (relPatientMedication.MedicationSIG.DiscontinueReasonUid == SystemGuid.DiscontinueReason_Reaction)
                {
                    var drugVisitId = visit != null && visit.VisitUid != Guid.Empty
                        ? visit.VisitUid
                        : Guid.Empty;

                    // The discontinue end date is passed as the date for the allergy lookup and
                    // for the new history's active date.
                    AddToAllergyList(oc, newScriptFDBMNID, newScriptFDBMNName, relPatientMedication, drugReactions, drugReactionText, drugVisitId, (NeoDate)discontinueEndDate);                       
                }
            }

            relPatientMedication.UpdateCompleted();
        }

        private void AddToAllergyList(ObjectContext oc, int mnid, string drugName, RelPatientMedication relPatientMedication, List<DrugReactionDto> drugReactions, string drugReactionText, Guid visitId, NeoDate visitDate)
        {
            var allergyList = new List<DrugAllergyItem>();
            // The patient's allergy list is loaded as of the given date. An existing entry of type
            // "drugname" (compared case-insensitively) with the same id stops the method before
            // anything is created.
            DrugScreeningParametersFactory.GetAllergyList(relPatientMedication.Patient, allergyList, (DateTime)visitDate);
            if (allergyList.Any(x => x.FDBIDType is not null && x.FDBIDType.ToLower() == "drugname" && x.FDB_HIC_SEQN == mnid))
            {
                return;
            }

            var listQuestion = GetListQuestion(oc, mnid, drugName);
            // The drug-allergy group is loaded only to copy its name and display order. Without
            // it, the history keeps the name "Drug Allergy" and has no display order set.
            var ljqGroup = (ListHistoryGroup)oc.GetObjectFromTable("ListHistoryGroup", new object[] { SystemGuid.HistoryGroupDrugAllergy }, null, ObjectContext.LoadRules.GetIfNotLoaded);

            var phObj = new PatientHistoryFactory(oc).CreateObject();
            phObj.ActiveDate = visitDate;
            phObj.HistoryGroupName = "Drug Allergy";
            phObj.HistoryGroupUid = SystemGuid.HistoryGroupDrugAllergy;
            if (ljqGroup is not null)
            {
                phObj.HistoryGroupName = ljqGroup.Name;
                phObj.HistoryGroupDisplayOrder = ljqGroup.DisplayOrder;
            }
            phObj.PatientUid = relPatientMedication.PatientUid;
            phObj.VisitUid = visitId;
            phObj.OriginCreateTime = DateTime.Now;
            var dtFactory = new PatientHistoryDetailFactory(oc);
            // One detail is created per reaction, each tied to the history through its
            // PatientHistoryUid and to the drug's question. With no reactions, no details are
            // created and Notes is never set.
            foreach (var drugReactionItem in drugReactions)
            {
                var patientHistoryDetail = dtFactory.CreateObject();
                patientHistoryDetail.QuestionName = listQuestion.Name;
                patientHistoryDetail.QuestionUid = listQuestion.QuestionUid;
                patientHistoryDetail.QuestionDisplayOrder = listQuestion.DisplayOrder;
                patientHistoryDetail.AnswerUid = drugReactionItem.AnswerId;
                patientHistoryDetail.AnswerName = drugReactionItem.Name;
                patientHistoryDetail.RecordDateTime = DateTime.Now;
                patientHistoryDetail.PatientHistoryUid = phObj.PatientHistoryUid;

                // Notes is set to the same value on every pass, and empty text is stored as null.
                phObj.Notes = string.IsNullOrEmpty(drugReactionText) ? null : drugReactionText;
            }
        }

        private ListQuestion GetListQuestion(ObjectContext oc, int mnid, string drugName)
        {
            var listFactory = new ListQuestionFactory(oc);
            // A question is looked up by type "DrugName" and drug id, and the first match is
            // reused.
            var listQuestion = listFactory.FindFirst("FDBIDType = {0} AND FDB_HIC_SEQN = {1}", "DrugName", mnid);
            if (listQuestion is null)
            {
                // When no question matches, a new one is created under a fresh Guid. It is named
                // after the drug, placed in the drug-allergy group with the reaction answer group,
                // and allows multiple answers so several reactions can be recorded.
                listFactory = new ListQuestionFactory(oc);
                var questionUid = Guid.NewGuid();
                listQuestion = listFactory.CreateObject(questionUid);
                listQuestion.Name = drugName;
                listQuestion.FDBIDType = "DrugName";
                listQuestion.FDB_HIC_SEQN = mnid;
                listQuestion.HistoryGroupUid = SystemGuid.HistoryGroupDrugAllergy;
                listQuestion.AnswerGroupUid = SystemGuid.HistoryGroup_ANSWERGOUP_REACTION;
                listQuestion.AllowMultiple = true;
            }

            return listQuestion;
        }
    }
}
