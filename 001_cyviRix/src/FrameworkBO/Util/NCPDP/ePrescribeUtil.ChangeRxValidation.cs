/*
 * Validates the change requests a pharmacy sends for a patient's prescriptions. For accepted items
 * it also records the response details, and for each item it queues an outbound "CHGRES"
 * transmission. SendChangeRx runs every item through the per-item ValidateChangeRx in list order
 * and throws on the first item that fails. It saves the queued transmissions in one child-context
 * save after the loop. The per-item validator rebuilds the item's ValidationErrors list on each
 * call, so callers read that list to learn why an item failed. A private helper turns a patient
 * medication back into sigwriter instruction data and gives null when the directions do not match.
 */
#region required using statements
using System;
using System.Collections.Generic;
using System.Linq;
using AppService.Core.Models.Medication;
using AppService.Core.Models.Lists.Medications;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script;
using Neo.Core;
using Neo.Framework;
using cyviRix.Framework.NeoWrapper;
using System.Web.Hosting;
using cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP;
using ListMedicationRoute = cyviRix.Prm.BusinessObject.ListMedicationRoute;
using ListMedicationUnit = cyviRix.Prm.BusinessObject.ListMedicationUnit;
using ListMedicationFrequency = cyviRix.Prm.BusinessObject.ListMedicationFrequency;
using cyviRix.FrameworkBO.Interfaces;
#endregion required using statements

namespace FrameworkBO.Util.NCPDP
{
    public partial class ePrescribeUtil
    {

        /// <summary>
        /// Validates each ChangeRx item of the message and queues an outbound
        /// change response transmission for it.
        /// </summary>
        public static void SendChangeRx(Message_Electronic_Prior_Authorization_Info_Request msg, Guid patientUid, Guid currentUserGuid)
        {
            // The child context holds the new transmissions, and its save runs only after every
            // item has passed. An exception thrown on any item leaves the save unreached for that
            // call.
            using (ObjectContext childContext = ObjectContextFactory.CreateChildContext(msg.Context, "SendChangeRx"))
            {
                // An index loop is used because the position i is written into each transmission's
                // control XML as ChangeRxIndex.
                for (int i = 0; i < msg.MessageDataXML.ChangeRxItems.Count; i++)
                {
                    MessageChangeRxData.ChangeRxItem changeRxItem = msg.MessageDataXML.ChangeRxItems[i];

                    // Validation uses the message's own context, not the child context. On failure
                    // the exception text joins the item's errors, such as "ChangeRx does not
                    // validate:  Provider not selected; ".
                    if (!ValidateChangeRx(msg.Context, changeRxItem, patientUid, currentUserGuid))
                        throw new Exception("ChangeRx does not validate:  " + string.Join("; ", changeRxItem.ValidationErrors) + "; ");

                    // These assignments run only after the item validated, so a rejected item
                    // keeps its earlier values.
                    msg.PersonUid = patientUid;
                    changeRxItem.SubmitByUid = currentUserGuid;
                    // The relates-to message ID and the prescriber order number are copied from
                    // the incoming request, which ties the response to the pharmacy's original
                    // message.
                    changeRxItem.RelatesToMessageID = changeRxItem.RequestInfo.MessageID;
                    changeRxItem.PrescriberOrderNumber = changeRxItem.RequestInfo.PrescriberOrderNumber;

                    // Marks the message data as changed after its items were edited above.
                    msg.MessageDataXML.SetChanged();

                    // The visit medication link is filled only for accepted requests. If the
                    // patient medication is not found, RelVisitMedicationUid keeps whatever value
                    // it had.
                    if (changeRxItem.AcceptChangeRequest == AcceptRx)
                    {
                        RelPatientMedication rpm = new RelPatientMedicationFactory(childContext).FindObject(changeRxItem.RelPatientMedicationUid);
                        if (rpm != null)
                        {
                            changeRxItem.RelVisitMedicationUid = rpm.RelVisitMedicationUid;
                        }
                    }

                    //Create Transmission Outbound for ChangeRxResponse, message uid, transmission control xml.
                    TransmissionOutbound transmission = new TransmissionOutboundFactory(childContext).CreateObject();
                    transmission.TransmissionType = "CHGRES";
                    transmission.ForeignObjectUid = msg.MessageUid;
                    // For the item at index 2 the control XML reads <ChangeRx><MessageUid>{message
                    // guid}</MessageUid><ChangeRxIndex>2</ChangeRxIndex></ChangeRx>. The index is
                    // positional, so it identifies the item only while the list order stays the
                    // same.
                    transmission.TransmissionControlXML = string.Format("<ChangeRx><MessageUid>{0}</MessageUid><ChangeRxIndex>{1}</ChangeRxIndex></ChangeRx>", msg.MessageUid.ToString(), i);
                    transmission.LastModifiedDate = DateTime.Now;
                }
                // With an empty ChangeRxItems list no transmission is created, and the save is
                // skipped when nothing changed.
                if (childContext.HasChanges)
                    childContext.SaveChanges(true, 30);
            }
        }

        /// <summary>
        /// An empty item list yields true.
        /// </summary>
        public static bool ValidateChangeRx(Message_Electronic_Rx_Change_Request msg, Guid patientUid, Guid currentUserGuid)
        {
            bool valid = true;

            // Because of the short-circuit AND, items after the first failure are not validated,
            // so their ValidationErrors are not rebuilt by this call.
            foreach (MessageChangeRxData.ChangeRxItem changeRxItem in msg.MessageDataXML.ChangeRxItems)
                valid = valid && ValidateChangeRx(msg.Context, changeRxItem, patientUid, currentUserGuid);

            return valid;
        }

        /// <summary>
        /// Same combination as the overload above, for the prior authorization message type.
        /// </summary>
        public static bool ValidateChangeRx(Message_Electronic_Prior_Authorization_Info_Request msg, Guid patientUid, Guid currentUserGuid)
        {
            bool valid = true;

            foreach (var changeRxItem in msg.MessageDataXML.ChangeRxItems)
                valid = valid && ValidateChangeRx(msg.Context, changeRxItem, patientUid, currentUserGuid);

            return valid;
        }

        /// <summary>
        /// Checks that the change requested can actually be made.
        /// </summary>
        public static bool ValidateChangeRx(ObjectContext objectContext, MessageChangeRxData.ChangeRxItem changeRxItem, Guid patientUid, Guid currentUserGuid)
        {

            // A null item returns false before any error list is created.
            if (changeRxItem == null)
                return false;
            // A new list on each call keeps errors from earlier validations from piling up.
            changeRxItem.ValidationErrors = new List<string>();

            // The pharmacy, clearinghouse, provider and current-user checks apply to both accept
            // and deny responses.
            if (changeRxItem.MasterPharmacyUid == Guid.Empty)
            {
                changeRxItem.ValidationErrors.Add("Master Pharmacy not selected");
                return false;
            }
            if (changeRxItem.PharmacyClearinghouseUid == Guid.Empty)
            {
                changeRxItem.ValidationErrors.Add("Pharmacy Clearinghouse not selected");
                return false;
            }
            if (changeRxItem.ProviderUid == Guid.Empty)
            {
                changeRxItem.ValidationErrors.Add("Provider not selected");
                return false;
            }
            if (currentUserGuid == Guid.Empty)
            {
                changeRxItem.ValidationErrors.Add("Current user not set");
                return false;
            }

            // A missing accept/deny value stops validation here. Any value other than DenyRx then
            // takes the accept branch.
            if (!changeRxItem.AcceptChangeRequest.HasValue)
            {
                changeRxItem.ValidationErrors.Add("Accept or Deny response not provided");
                return false;
            }
            if (changeRxItem.AcceptChangeRequest.Value != DenyRx)
            {
                if (changeRxItem.ServiceSiteUid == Guid.Empty)
                {
                    changeRxItem.ValidationErrors.Add("Service Site not selected");
                    return false;
                }
                if (patientUid == Guid.Empty)
                {
                    changeRxItem.ValidationErrors.Add("Patient not selected");
                    return false;
                }

                // The patient record must exist in the given context. It is passed to ValidateDRU
                // further down.
                var patient = new PatientFactory(objectContext).FindObject(patientUid);
                if (patient == null)
                {
                    changeRxItem.ValidationErrors.Add("Patient not found");
                    return false;
                }

                if (changeRxItem.PharmacyUid == Guid.Empty)
                {
                    changeRxItem.ValidationErrors.Add("Pharmacy not selected");
                    return false;
                }
                // An empty RelPatientMedicationUid means the pharmacy request could not be matched
                // to the patient's medication history.
                if (changeRxItem.RelPatientMedicationUid == Guid.Empty)
                {
                    changeRxItem.ValidationErrors.Add("Unable to match ChangeRx Request from Pharmacy with Patient's Medication History");
                    return false;
                }
                RelPatientMedication rpm = new RelPatientMedicationFactory(objectContext).FindObject(changeRxItem.RelPatientMedicationUid);
                if (rpm == null)
                {
                    changeRxItem.ValidationErrors.Add("Unable to locate Patient's Medication History");
                    return false;
                }
                // The parsed change request is needed here. Its body is compared with the chosen
                // prescription in ValidateDRU.
                RxMessage<RxChangeRequest> r = changeRxItem.RxMessageFromChangeRxRequest;
                if (r == null)
                {
                    changeRxItem.ValidationErrors.Add("Invalid ChangeRx Request");
                    return false;
                }
                if (!changeRxItem.medid.HasValue)
                {
                    changeRxItem.ValidationErrors.Add("Unable to locate dispensable medication for response");
                    return false;
                }
                // RelVisitMedicationUid is checked before RelVisitMedication is read. A missing
                // visit link, a medication that is not prescribed, or a missing SIG all count as
                // history-only.
                if (rpm.RelVisitMedicationUid == Guid.Empty || !rpm.RelVisitMedication.Prescribed || rpm.MedicationSIGUid == Guid.Empty)
                {
                    changeRxItem.ValidationErrors.Add("ChangeRx not available for hx only medications");
                    return false;
                }
                if (rpm.MedicationSIG.IsSampleGiven)
                {
                    changeRxItem.ValidationErrors.Add("ChangeRx not available for sample given medications");
                    return false;
                }
                // Exactly one SIG detail is required. Zero or several details are rejected, and
                // this also guarantees that the [0] access below has an element.
                if (rpm.MedicationSIG.SIGDetailMedicationSIG.Count != 1)
                {
                    changeRxItem.ValidationErrors.Add("ChangeRx not available for step medications");
                    return false;
                }
                if (rpm.MedicationSIG.SIGDetailMedicationSIG[0].IsUserDefinedDrug)
                {
                    changeRxItem.ValidationErrors.Add("ChangeRx not available for user defined medications");
                    return false;
                }
                // The patient and pharmacy checks add all their errors before anything stops, so
                // both sets are reported together. Any error at this point ends validation.
                changeRxItem.ValidationErrors.AddRange(ValidatePTT(rpm.Patient));
                var pharmacy = new ListPharmacyFactory(rpm.Context).FindObject(changeRxItem.PharmacyUid);
                changeRxItem.ValidationErrors.AddRange(ValidatePVD_P2(ePrescribeType.ChangeRx, pharmacy, rpm.MedicationSIG.IsControlledDrug));
                if (changeRxItem.ValidationErrors.Count > 0)
                {
                    return false;
                }
                // Provider directory, person and service site checks only add errors without
                // returning. A failure there is caught by the final count, unless a later branch
                // returns first.
                var provider = new ProviderFactory(rpm.Context).FindObject(changeRxItem.ProviderUid);
                ProviderDirectory newWriterPD = ProviderDirectory.GetProviderDirectory(provider, changeRxItem.ServiceSiteUid);
                // The supervising provider is optional. An empty uid passes null to the supervisor
                // check.
                Provider supervisingProvider = changeRxItem.SupervisingProviderUid == Guid.Empty ? null : new ProviderFactory(rpm.Context).FindObject(changeRxItem.SupervisingProviderUid);
                ProviderDirectory supervisorPD = new ProviderDirectoryFactory(rpm.Context).FindObject(rpm.MedicationSIG.SupervisingProviderDirectoryUid);
                Person person = new PersonFactory(rpm.Context).FindObject(currentUserGuid);
                ListServiceSite originalServiceSite = new ListServiceSiteFactory(rpm.Context).FindObject(changeRxItem.ServiceSiteUid);
                changeRxItem.ValidationErrors.AddRange(ValidatePVD_PC(ePrescribeType.ChangeRx, newWriterPD, person, rpm.MedicationSIG.IsControlledDrug));
                changeRxItem.ValidationErrors.AddRange(ValidatePVD_SU(supervisorPD, supervisingProvider, originalServiceSite,
                    PracticeSettings.GetPracticeSettings(rpm.Context, true)));
                // A Prior Authorization request must come without a prescription. Every other
                // request type needs one.
                if (changeRxItem.PharmacyRequestType == "Prior Authorization")
                {
                    if (!string.IsNullOrEmpty(changeRxItem.VisitPrescription))
                    {
                        changeRxItem.ValidationErrors.Add("Invalid prescription for Prior Authorization Info Request");
                        return false;
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(changeRxItem.VisitPrescription))
                    {
                        changeRxItem.ValidationErrors.Add("Change to prescription not selected");
                        return false;
                    }
                    // The chosen prescription arrives as serialized text. A refill quantity must
                    // be present before the drug and dose checks run against the request body.
                    var dto = DeserializeVisitPrescriptionDto(changeRxItem.VisitPrescription);
                    if (!dto.RefillQuantity.HasValue)
                    {
                        changeRxItem.ValidationErrors.Add("Refill Quantity not entered");
                        return false;
                    }
                    changeRxItem.ValidationErrors.AddRange(ValidateDRU(dto, r.Body, patient));
                }
            }
            else
            {
                // A deny needs only a reason and a comment to the pharmacy. No patient or
                // medication lookups are done.
                if (changeRxItem.eRxMessageDenyReasonUid == Guid.Empty)
                {
                    changeRxItem.ValidationErrors.Add("Deny reason not selected");
                    return false;
                }
                if (string.IsNullOrEmpty(changeRxItem.ResponseComment))
                {
                    changeRxItem.ValidationErrors.Add("Comment to pharmacy required on Deny");
                    return false;
                }
            }

            // True only when no step above added an error.
            return (changeRxItem.ValidationErrors.Count == 0);
        }

        /// <summary>
        /// Returns null when the pharmacy's directions differ from the stored ePrescribe
        /// directions, or from the directions rebuilt out of the result. In either case a new Sig
        /// has to be written instead of reusing the stored one.
        /// </summary>
        private static SigwriterResultsDto InstructionPrnRouteFromRxMedication(RelPatientMedication rpm,
                                                                               RxMedication rxMedication,
                                                                               short? refillQuantity,
                                                                               ISigwriterService _sigwriterService)
        {
            // If the patient's Sig does not match when the ChangeRx is approved, 
            // provider is required to create a new Sig.
            if (SIGDetail.CompactWhitespaces(rxMedication.GetDirections()) != rpm.MedicationSIG.FirstSIGDetail.DirectionEPrescribe)
                return null;

            // The SigText is parsed only when XML_SIG has content. The null-conditional reads
            // below leave each text null when there is no XML or no matching part.
            cyviRix.Prm.BusinessObject.NonEntityObjects.Rx.SigText SigSigs = string.IsNullOrEmpty(rpm.MedicationSIG.FirstSIGDetail.XML_SIG) ? null : new cyviRix.Prm.BusinessObject.NonEntityObjects.Rx.SigText(rpm.MedicationSIG.FirstSIGDetail.XML_SIG);
            ListMedicationUnit dosageUnit = rpm.MedicationSIG.FirstSIGDetail.GetDosageUnit();
            ListMedicationFrequency frequency = rpm.MedicationSIG.FirstSIGDetail.GetFrequency();
            ListMedicationRoute route = rpm.MedicationSIG.GetRoute();
            // Values from the pharmacy medication come first. For example, if the message has no
            // refill quantity but the parameter is 2, then 2 is used; days supply falls back to
            // the SIG duration the same way.
            short? RefillQuantity = rxMedication.GetRefillQuantity() ?? refillQuantity;
            short? DaysSupply = rxMedication.GetDaysSupply() ?? rpm.MedicationSIG.FirstSIGDetail.DurationNull;

            // Days takes only the medication's own days supply. StopDate uses the fallback values
            // computed above.
            SigwriterResultsDto result = new SigwriterResultsDto
            {
                Instruction = new SigwriterResultsDto.InstructionDto
                {
                    Days = rxMedication.GetDaysSupply(),
                    DosageQuantity = rpm.MedicationSIG.FirstSIGDetail.DosageQuantity,
                    // ReSharper disable PossibleNullReferenceException
                    // ReSharper disable PossibleNullReferenceException
                    DosageUnit = dosageUnit == null
                        ? null
                        : new MedicationUnitDto
                        {
                            DisplayOrder = dosageUnit.DisplayOrder,
                            ExternalID = dosageUnit.ExternalID,
                            Id = dosageUnit.MedicationUnitUid,
                            Name = dosageUnit.Name,
                            Notes = dosageUnit.Notes,
                            PatientInstructions = dosageUnit.PatientInstructions,
                            PrescriptionText = dosageUnit.PrescriptionText,
                            ProfessionalInstructions = dosageUnit.ProfessionalInstructions
                        },
                    EndText = SigSigs?.tbEndText?.Text,
                    // ReSharper restore PossibleNullReferenceException
                    // ReSharper restore PossibleNullReferenceException
                    Frequency = frequency == null
                        ? null
                        : new MedicationFrequencyDto
                        {
                            DisplayOrder = frequency.DisplayOrder,
                            DosesPerDay = frequency.DosesPerDayNull,
                            ExternalID = frequency.ExternalID,
                            Id = frequency.MedicationFrequencyUid,
                            Name = frequency.Name,
                            Notes = frequency.Notes,
                            NumericValue = frequency.NumericValueNull,
                            PatientInstructions = frequency.PatientInstructions
                        },
                    InternalNote = null,
                    PharmacyInstructions = rxMedication.GetComment(),
                    PostDosageQuantityText = SigSigs?.tbPostDosage?.Text,
                    PostDosageUnitText = SigSigs?.tbPostUnit?.Text,
                    PostFrequencyText = SigSigs?.tbPostFrequency?.Text,
                    PostPrnText = SigSigs?.tbPostPRN?.Text,
                    PostRouteText = SigSigs?.tbPostRoute?.Text,
                    StartDate = rpm.MedicationSIG.OverallStartDate,
                    StartText = SigSigs?.tbStartText?.Text,
                    StopDate = !RefillQuantity.HasValue || !DaysSupply.HasValue
                        ? (DateTime?)null
                        : _sigwriterService.CalculateSigEndDate((DateTime)rpm.MedicationSIG.OverallStartDate, RefillQuantity.Value, DaysSupply.Value),
                    TotalQuantity = rxMedication.GetQuantity(),
                },
                IsPrn = rpm.MedicationSIG.IsPRN,
                PrnReason = rpm.MedicationSIG.MedicationPRNReasonUid == Guid.Empty ? null :
                        new MedicationPrnReasonDto
                        {
                            ExternalID = rpm.MedicationSIG.MedicationPRNReason.ExternalID,
                            Id = rpm.MedicationSIG.MedicationPRNReasonUid,
                            Name = rpm.MedicationSIG.MedicationPRNReason.Name,
                            Notes = rpm.MedicationSIG.MedicationPRNReason.Notes,
                            SnomedConceptId = rpm.MedicationSIG.MedicationPRNReason.SnomedConceptID
                        },
                Route = route == null
                    ? null
                    : new MedicationRouteDto
                    {
                        DisplayOrder = route.DisplayOrder,
                        ExternalID = route.ExternalID,
                        Id = route.MedicationRouteUid,
                        Name = route.Name,
                        Notes = route.Notes,
                        PatientInstructions = route.PatientInstructions
                    }
            };

            // The rebuilt instruction must reproduce the pharmacy's directions after whitespace is
            // compacted. Any difference in text returns null instead of a result.
            if (SIGDetail.CompactWhitespaces(rxMedication.GetDirections()) != CalculateDirections(result))
                return null;

            return result;
        }

    }
}
