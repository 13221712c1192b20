/*
 * Works out the controlled-substance schedule for an electronic prescription, and validates and
 * prepares NCPDP CancelRx and ChangeRx traffic. The schedule starts from the drug's federal class,
 * then is lowered by the device medication's schedule and by state-specific schedule rows for the
 * patient's and pharmacy's states. ChangeRx callbacks resolve a chain of lookups: a transmission's
 * request id finds the outbound record, whose foreign uid finds the Message, whose type selects
 * the request row that holds the parsed change data. Sig text builders collect instruction
 * fragments from a Sigwriter result and hand them to SIGDetail. The validators add human-readable
 * messages to an error list, and success means that list ends up empty.
 */
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Services.NCPDP
{
    using System;
    using System.Linq;
    using AppService.Core.Models.Medication;
    using AppService.Frameworks.Core.Extensions;
    using cyviRix.Framework.Xml;
    using cyviRix.Prm.BusinessObject;
    using cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script;
    using Neo.Core;
    using Neo.Core.Qualifiers;
    using SystemGuid = cyviRix.Prm.BusinessObject.SystemGuid;


    public partial class PrescribeService : IPrescribeService
    {
        /// <summary>
        /// Returns the schedule as a string: "0" to "5" after refinement, or the raw federal code
        /// when it is not one of those digits. At each refinement step, a positive schedule may
        /// replace a lower-priority value but never raises a nonzero one, so the most restrictive
        /// (lowest positive) schedule wins. The federal code is read before the null checks further
        /// down, so visitPrescriptionDto and its Drug must already be set.
        /// </summary>
        public string ScheduleEPCS(SigwriterResultsDto visitPrescriptionDto, RxMedication selectedMedication, RxPatient rxPatient, Patient patient)
        {
            // Only the exact strings "0" through "5" map to numbers; anything else, including
            // empty or padded text, becomes -1.
            int returnValue = visitPrescriptionDto.Drug.FederalDeaClassCode switch
                              {
                                  "0" => 0,
                                  "1" => 1,
                                  "2" => 2,
                                  "3" => 3,
                                  "4" => 4,
                                  "5" => 5,
                                  _ => -1
                              };

            // An unrecognised federal code goes back to the caller unchanged, so no device or
            // state refinement is applied to it.
            if (returnValue == -1)
            {
                return visitPrescriptionDto.Drug.FederalDeaClassCode;
            }

            if (selectedMedication != null)
            {
                string code = selectedMedication.GetDEASchedule();
                if (!string.IsNullOrEmpty(code))
                {
                    // Device schedule merge. Example: federal 0 and device 3 gives 3 (the first
                    // branch); federal 4 and device 2 gives 2 (the second branch); federal 2 and
                    // device 0 stays 2, because a device value of 0 never overrides.
                    int drugScheduleOnDevice = MedicationSIG.Code2ScheduleNumber(code);
                    if (returnValue == 0)
                    {
                        returnValue = drugScheduleOnDevice;
                    }
                    if (returnValue > drugScheduleOnDevice && drugScheduleOnDevice > 0)
                    {
                        returnValue = drugScheduleOnDevice;
                    }
                }

            }
            // State lookups need the drug's MnId; without it the schedule computed so far is
            // final.
            if (visitPrescriptionDto == null)
                return returnValue.ToString();
            if (visitPrescriptionDto.Drug == null)
                return returnValue.ToString();
            if (!visitPrescriptionDto.Drug.MnId.HasValue)
                return returnValue.ToString();
            // Collects the distinct states whose scheduling rules apply. The patient's state and
            // the pharmacy state are upper-cased; the rx patient's StateProvince is compared and
            // added exactly as stored.
            List<string> states = new List<string>();
            if (!string.IsNullOrEmpty(patient?.Person?.Address1?.State))
            {
                states.Add(patient.Person.Address1.State.ToUpper());
            }

            if (visitPrescriptionDto?.Pharmacy != null && visitPrescriptionDto.Pharmacy.MasterPharmacy != null)
            {
                // A pharmacy state is added only when the pharmacy is not mail-order, the state is
                // present, and it is not already in the list.
                if ((!visitPrescriptionDto.Pharmacy.MasterPharmacy.MailOrderEnabled) && !string.IsNullOrEmpty(visitPrescriptionDto.Pharmacy.MasterPharmacy.Address.State) && (!states.Contains(visitPrescriptionDto.Pharmacy.MasterPharmacy.Address.State.ToUpper())))
                {
                    states.Add(visitPrescriptionDto.Pharmacy.MasterPharmacy.Address.State.ToUpper());
                }
            }

            if (rxPatient != null && rxPatient.Person != null && rxPatient.Person.Address != null)
            {
                if (!string.IsNullOrEmpty(rxPatient.Person.Address.StateProvince) && (!states.Contains(rxPatient.Person.Address.StateProvince)))
                {
                    states.Add(rxPatient.Person.Address.StateProvince);
                }
            }

            // With no known state there is nothing to query, so the federal/device result is
            // returned.
            if (states.Count == 0)
            {
                return returnValue.ToString();
            }

            Guid matchingDrugUid = visitPrescriptionDto.Drug.MnId.Value.ToGuid();


            if (patient != null)
            {
                // Selects state schedule rows for this drug name, with a schedule from 1 to 5, in
                // any of the collected states (OR across states).
                DynamicQualifier qualifier = new DynamicQualifier();
                qualifier.AppendCondition("DrugNameUid", DynamicQualifier.ComparisonType.Equal, matchingDrugUid);
                qualifier.AppendCondition("MedicationStateScheduled.Schedule", DynamicQualifier.ComparisonType.GreaterThanEqualTo, 1);
                qualifier.AppendCondition("MedicationStateScheduled.Schedule", DynamicQualifier.ComparisonType.LessThanEqualTo, 5);
                qualifier.AppendMultipleOrCondition("MedicationStateScheduled.State", DynamicQualifier.ComparisonType.Equal, states.ToArray());
                // The fetch runs in the patient's object context, which is why the query is
                // skipped when patient is null.
                FetchSpecification<RelMedicationStateScheduledDrugName> spec = new FetchSpecification<RelMedicationStateScheduledDrugName>(patient.Context);
                spec.Qualifier = qualifier.Qualifer;
                IEntityObjectList<RelMedicationStateScheduledDrugName> list = spec.GetObjects();
                // Keeps the lowest schedule found. Example: start 0, rows 4 then 2 gives 4 and
                // then 2, so "2". Start 3 with a row of 5 stays 3.
                foreach (var on in list)
                {
                    if (returnValue == 0 || returnValue > on.MedicationStateScheduled.Schedule)
                    {
                        returnValue = on.MedicationStateScheduled.Schedule;
                    }
                }
            }

            return returnValue.ToString();
        }

        /// <summary>
        /// Runs the stored fetch that links a patient medication to an e-prescribe message by
        /// patient, related message id, NDC and RxNorm code. Returns the first row in whatever
        /// order the fetch yields, or null when nothing matches.
        /// </summary>
        public RelPatientMedication MatchOriginalRx(ObjectContext objectContext, Guid patientUid, string relatesToMessageID, string ndc, string rxnorm)
        {
            RelPatientMedicationFactory rpmFactory = new RelPatientMedicationFactory(objectContext);
            IEntityObjectList<RelPatientMedication> rpms = rpmFactory.FetchEntityList("LoadRelPatientMedicationForEPrescribe",
                                                                                      "@PatientUid", patientUid,
                                                                                      "@RelatesToMessageID", relatesToMessageID,
                                                                                      "@NDC", ndc,
                                                                                       "@RxNormCode", rxnorm);
            if (rpms.Count == 0)
            {
                return null;
            }

            return rpms[0];
        }

        /// <summary>
        /// Returns every row the NDC lookup fetch yields for the given NDC; the list may be empty.
        /// </summary>
        public IEntityObjectList<ViewFindNDC> GetViewFindNDC(ObjectContext objectContext, string ndc)
        {
            ViewFindNDCFactory f = new ViewFindNDCFactory(objectContext);
            return f.FetchEntityList("LoadViewFindNDC", "@ndc", ndc);
        }


        #region CALL BACK EVENTS

        /// <summary>
        /// Returns Guid.Empty for null or unparsable text. Callers below treat Empty as "no
        /// request", so an id that parses to all zeros is treated the same way.
        /// </summary>
        public Guid StringToGuid(string requestId)
        {
            if (!Guid.TryParse(requestId, out Guid value))
            {
                return Guid.Empty;
            }

            return value;
        }

        /// <summary>
        /// First link of the callback chain: the request id on the transmission data names a
        /// TransmissionOutbound row. Any missing link returns null instead of throwing.
        /// </summary>
        public MessageChangeRxData GetMessageChangeRxData(TransmissionData td)
        {
            if (td == null)
            {
                return null;
            }

            Guid requestId = StringToGuid(td.RequestId);
            if (requestId == Guid.Empty)
            {
                return null;
            }

            TransmissionOutboundFactory tof = new TransmissionOutboundFactory(td.Context);
            TransmissionOutbound ob = tof.FindObject(requestId);
            if (ob == null)
            {
                return null;
            }

            return GetMessageChangeRxData(ob);
        }

        /// <summary>
        /// The outbound row's ForeignObjectUid points at the Message that carried the change
        /// request.
        /// </summary>
        public MessageChangeRxData GetMessageChangeRxData(TransmissionOutbound ob)
        {
            if (ob == null)
            {
                return null;
            }

            MessageFactory mf = new MessageFactory(ob.Context);
            Message msg = mf.FindObject(ob.ForeignObjectUid);
            if (msg == null)
            {
                return null;
            }

            return GetMessageChangeRxData(msg);
        }

        /// <summary>
        /// Pulls the parsed change data from the type-specific row keyed by the same MessageUid as
        /// the Message.
        /// </summary>
        public MessageChangeRxData GetMessageChangeRxData(Message msg)
        {
            if (msg == null)
            {
                return null;
            }


            DynamicQualifier dq = new DynamicQualifier();
            dq.AppendCondition("MessageUid", msg.MessageUid);
            // Only plain ChangeRx and prior-authorization ChangeRx message types carry this data;
            // any other type returns null.
            if (msg.MessageTypeUid == SystemGuid.ChangeRxMessageType)
            {
                Message_Electronic_Rx_Change_Request mernrs = msg.Context.GetLocalObject<Message_Electronic_Rx_Change_Request>(msg.MessageUid);
                if (mernrs == null)
                {
                    return null;
                }

                return mernrs.MessageDataXML;
            }

            if (msg.MessageTypeUid == SystemGuid.ChangeRxPriorAuthorizationMessageType)
            {
                Message_Electronic_Prior_Authorization_Info_Request mempairs = msg.Context.GetLocalObject<Message_Electronic_Prior_Authorization_Info_Request>(msg.MessageUid);
                if (mempairs == null)
                {
                    return null;
                }

                return mempairs.MessageDataXML;
            }

            return null;
        }


        /// <summary>
        /// Same request-id and outbound lookup as GetMessageChangeRxData, but ends at the item
        /// index stored on the outbound row.
        /// </summary>
        public int? GetChangeRxItemIndex(TransmissionData td)
        {
            if (td == null)
            {
                return null;
            }

            Guid requestId = StringToGuid(td.RequestId);
            if (requestId == Guid.Empty)
            {
                return null;
            }

            TransmissionOutboundFactory tof = new TransmissionOutboundFactory(td.Context);
            TransmissionOutbound ob = tof.FindObject(requestId);
            if (ob == null)
            {
                return null;
            }

            return GetChangeRxItemIndex(ob);
        }

        /// <summary>
        /// The index comes from the outbound row's control XML, not from the message. Malformed XML
        /// makes XDocument.Parse throw, and 0 is passed as the default value for the element read.
        /// </summary>
        public int? GetChangeRxItemIndex(TransmissionOutbound ob)
        {
            if (ob == null)
            {
                return null;
            }

            // The XPath looks for a ChangeRxIndex element under a ChangeRx element anywhere in the
            // control document.
            System.Xml.Linq.XDocument tcd = System.Xml.Linq.XDocument.Parse(ob.TransmissionControlXML);
            return tcd.GetElementValue("//ChangeRx/ChangeRxIndex", 0);
        }

        public MessageChangeRxData.ChangeRxItem GetChangeRxItem(TransmissionData td)
        {
            if (td == null)
            {
                return null;
            }

            Guid requestId = StringToGuid(td.RequestId);
            if (requestId == Guid.Empty)
            {
                return null;
            }

            TransmissionOutboundFactory tof = new TransmissionOutboundFactory(td.Context);
            TransmissionOutbound ob = tof.FindObject(requestId);
            if (ob == null)
            {
                return null;
            }

            return GetChangeRxItem(ob);
        }

        /// <summary>
        /// Combines the two chains: the index is read from the control XML and the item list from
        /// the linked Message's change data.
        /// </summary>
        public MessageChangeRxData.ChangeRxItem GetChangeRxItem(TransmissionOutbound ob)
        {
            if (ob == null)
            {
                return null;
            }

            System.Xml.Linq.XDocument tcd = System.Xml.Linq.XDocument.Parse(ob.TransmissionControlXML);
            int changeRxIndex = tcd.GetElementValue("//ChangeRx/ChangeRxIndex", 0);
            MessageFactory mf = new MessageFactory(ob.Context);
            Message msg = mf.FindObject(ob.ForeignObjectUid);
            if (msg == null)
            {
                return null;
            }

            return GetChangeRxItem(msg, changeRxIndex);
        }

        /// <summary>
        /// Returns the item at the given position, or null when the data or its item list is
        /// missing or the index is past the end.
        /// </summary>
        public MessageChangeRxData.ChangeRxItem GetChangeRxItem(Message msg, int changeRxIndex)
        {
            MessageChangeRxData mrxd = GetMessageChangeRxData(msg);
            if (mrxd == null)
            {
                return null;
            }

            if (mrxd.ChangeRxItems == null)
            {
                return null;
            }

            // Bounds guard. Example: with 2 items, index 2 returns null and index 1 returns the
            // second item.
            if (mrxd.ChangeRxItems.Count <= changeRxIndex)
            {
                return null;
            }

            return mrxd.ChangeRxItems[changeRxIndex];
        }

        #endregion // CALL BACK EVENTS


        /// <summary>
        /// Gate checks for cancelling a prescription. The first four checks stop at the first
        /// failure with a single message. The pharmacy/patient (PTT) and DRU validations then add
        /// any number of messages, and the result is true only when none were added. errors is
        /// always a new, non-null list.
        /// </summary>
        public bool CanCancelRxMedication(RelPatientMedication rpm, out List<string> errors)
        {
            errors = new List<string>();
            // The || order matters: RelVisitMedication is only read once RelVisitMedicationUid is
            // known to be set.
            if (rpm.RelVisitMedicationUid == Guid.Empty || !rpm.RelVisitMedication.Prescribed || rpm.MedicationSIGUid == Guid.Empty)
            {
                errors.Add("CancelRx not available for hx only medications");
                return false;
            }

            if (rpm.MedicationSIG.IsSampleGiven)
            {
                errors.Add("CancelRx not available for sample given medications");
                return false;
            }

            // Exactly one SIG detail is required; zero details and multi-step regimens are both
            // rejected here. That also makes the [0] access below in range.
            if (rpm.MedicationSIG.SIGDetailMedicationSIG.Count != 1)
            {
                errors.Add("CancelRx not available for step medications");
                return false;
            }

            if (rpm.MedicationSIG.SIGDetailMedicationSIG[0].IsUserDefinedDrug)
            {
                errors.Add("CancelRx not available for user defined medications");
                return false;
            }

            errors.AddRange(ValidatePTT(rpm.Patient, rpm.MedicationSIG.Pharmacy, null, rpm.MedicationSIG.IsControlledDrug));
            errors.AddRange(ValidateDRU(ePrescribeType.CancelRx, rpm.MedicationSIG, null, false));
            return errors.Count == 0;
        }

        /// <summary>
        /// Builds on CanCancelRxMedication, then requires each selection id in turn and returns on
        /// the first one that is missing. After the pharmacy and provider-active checks, the
        /// prescriber and supervisor validations both run and their messages are combined.
        /// </summary>
        public bool ValidateCancelRx(RelPatientMedication rpm, Guid pharmacyUid, Guid providerUid, Guid supervisingProviderUid, Guid currentUserGuid, Guid serviceSiteUid, out List<string> errors)
        {
            if (!CanCancelRxMedication(rpm, out errors))
            {
                return false;
            }

            if (pharmacyUid == Guid.Empty)
            {
                errors.Add("Pharmacy not set");
                return false;
            }

            if (providerUid == Guid.Empty)
            {
                errors.Add("Provider not set");
                return false;
            }

            if (currentUserGuid == Guid.Empty)
            {
                errors.Add("Current user not set");
                return false;
            }

            if (serviceSiteUid == Guid.Empty)
            {
                errors.Add("Service site not set");
                return false;
            }

            // An empty pharmacy uid has already returned above, so this lookup runs only for a uid
            // that is set.
            ListPharmacyFactory pf = new ListPharmacyFactory(rpm.Context);
            ListPharmacy pharmacy = pf.FindObject(pharmacyUid);

            // A pharmacy validation failure stops here, before any provider records are loaded.
            errors.AddRange(ValidatePVD_P2(ePrescribeType.CancelRx, pharmacy, rpm.MedicationSIG.IsControlledDrug));
            if (errors.Count > 0)
            {
                return false;
            }

            ProviderFactory prf = new ProviderFactory(rpm.Context);
            Provider prescriber = prf.FindObject(providerUid);
            if (prescriber.Inactive)
            {
                errors.Add("Provider is inactive");
                return false;
            }

            // The provider directory is resolved with the service site stored on the medication's
            // data, not with the serviceSiteUid argument. The argument is used only for the
            // ListServiceSite passed to the supervisor check.
            ProviderDirectory pd = ProviderDirectory.GetProviderDirectory(prescriber, rpm.DataXML.ServiceSiteUid);

            // With no supervising provider uid the supervisor provider is null. The supervisor
            // directory still comes from the SIG's SupervisingProviderDirectoryUid.
            Provider supervisorProvider = supervisingProviderUid != Guid.Empty ? prf.FindObject(supervisingProviderUid) : null;
            ProviderDirectoryFactory spf = new ProviderDirectoryFactory(rpm.Context);
            ProviderDirectory supervisorPD = spf.FindObject(rpm.MedicationSIG.SupervisingProviderDirectoryUid);

            PersonFactory pf2 = new PersonFactory(rpm.Context);
            // The current user's uid is looked up as a Person and validated as the prescriber-side
            // person.
            Person providerPerson = pf2.FindObject(currentUserGuid);

            ListServiceSiteFactory lssf = new ListServiceSiteFactory(rpm.Context);
            ListServiceSite serviceSite = lssf.FindObject(serviceSiteUid);

            errors.AddRange(ValidatePVD_PC(ePrescribeType.CancelRx, pd, providerPerson, pharmacy, rpm.MedicationSIG.IsControlledDrug, false));
            errors.AddRange(ValidatePVD_SU(supervisorPD, supervisorProvider, serviceSite, PracticeSettings.GetPracticeSettings(rpm.Context), pharmacy, rpm.MedicationSIG.IsControlledDrug));

            return errors.Count == 0;
        }

        /// <summary>
        /// Builds the patient-facing directions from the instruction's fixed text pieces and the
        /// selected action, unit, route, frequency and PRN reason. Whitespace is then collapsed by
        /// SIGDetail.CompactWhitespaces. dto and dto.Instruction must not be null.
        /// </summary>
        public string CalculateDirections(SigwriterResultsDto dto)
        {
            string res;

            string startText = dto.Instruction.StartText;
            string postActionText = dto.Instruction.PostActionText;
            string postDosageQuantityText = dto.Instruction.PostDosageQuantityText;
            string postDosageUnitText = dto.Instruction.PostDosageUnitText;
            string postRouteText = dto.Instruction.PostRouteText;
            string postFrequencyText = dto.Instruction.PostFrequencyText;
            string postPrnText = dto.Instruction.PostPrnText;
            string endText = dto.Instruction.EndText;
            string action = dto.Instruction.Action != null ? dto.Instruction.Action.Name : string.Empty;
            string dosageQuantity = dto.Instruction.DosageQuantity;
            string dosageUnit = string.Empty;
            if (dto.Instruction.DosageUnit != null)
            {
                // Each lookup value uses its patient-instructions wording when present and falls
                // back to its Name. A missing lookup contributes an empty string.
                dosageUnit = dto.Instruction.DosageUnit.PatientInstructions == null ? dto.Instruction.DosageUnit.Name : dto.Instruction.DosageUnit.PatientInstructions;
            }

            string route = string.Empty;
            if (dto.Route != null)
            {
                route = dto.Route.PatientInstructions == null ? dto.Route.Name : dto.Route.PatientInstructions;
            }

            string frequency = string.Empty;
            if (dto.Instruction.Frequency != null)
            {
                frequency = dto.Instruction.Frequency.PatientInstructions == null ? dto.Instruction.Frequency.Name : dto.Instruction.Frequency.PatientInstructions;
            }

            // No free-text modifiers are passed; only the structured fields shape the directions.
            string modifiersText = null;
            bool isPrn = dto.IsPrn;
            string prnReason = dto.PrnReason != null ? dto.PrnReason.Name : string.Empty;
            string outSigText;
            res = SIGDetail.CompactWhitespaces(SIGDetail.CalculateDirections(startText, postActionText, postDosageQuantityText, postDosageUnitText, postRouteText, postFrequencyText, postPrnText, endText, action, dosageQuantity, dosageUnit, route, frequency, modifiersText, isPrn, prnReason, out outSigText));
            return res;
        }

        /// <summary>
        /// Uses the same fragments as CalculateDirections plus the drug description, days and
        /// refills. SIGDetail.CalculateDerivedFields produces four texts, and only the full sig
        /// text is returned. A null dto gives an empty string.
        /// </summary>
        public string CalculateFullTextSig(SigwriterResultsDto dto)
        {
            if (dto == null)
            {
                return string.Empty;
            }

            string res;
            string startText = dto.Instruction.StartText;
            string postActionText = dto.Instruction.PostActionText;
            string postDosageQuantityText = dto.Instruction.PostDosageQuantityText;
            string postDosageUnitText = dto.Instruction.PostDosageUnitText;
            string postRouteText = dto.Instruction.PostRouteText;
            string postFrequencyText = dto.Instruction.PostFrequencyText;
            string postPrnText = dto.Instruction.PostPrnText;
            string endText = dto.Instruction.EndText;
            // The drug description is passed with a trailing semicolon, so it arrives already
            // separated from the directions.
            string drug = dto.Drug.Description + ";";
            string action = dto.Instruction.Action != null ? dto.Instruction.Action.Name : string.Empty;
            string dosageQuantity = dto.Instruction.DosageQuantity;
            string dosageUnit = string.Empty;
            if (dto.Instruction.DosageUnit != null)
            {
                dosageUnit = dto.Instruction.DosageUnit.PatientInstructions == null ? dto.Instruction.DosageUnit.Name : dto.Instruction.DosageUnit.PatientInstructions;
            }

            string route = string.Empty;
            if (dto.Route != null)
            {
                route = dto.Route.PatientInstructions == null ? dto.Route.Name : dto.Route.PatientInstructions;
            }

            string frequency = string.Empty;
            if (dto.Instruction.Frequency != null)
            {
                frequency = dto.Instruction.Frequency.PatientInstructions == null ? dto.Instruction.Frequency.Name : dto.Instruction.Frequency.PatientInstructions;
            }

            string modifiersText = null;
            bool isPrn = dto.IsPrn;
            string prnReason = dto.PrnReason != null ? dto.PrnReason.Name : string.Empty;
            int? days = dto.Instruction.Days;
            int? refillQuantity = dto.RefillQuantity;
            string sigText;
            string pharmHelpText;
            string sigTextFull;
            string todaysSigTextFull;
            SIGDetail.CalculateDerivedFields(startText, postActionText, postDosageQuantityText, postDosageUnitText, postRouteText, postFrequencyText, postPrnText, endText, drug, action, dosageQuantity, dosageUnit, route, frequency, modifiersText, isPrn, prnReason, days, refillQuantity, out sigText, out pharmHelpText, out sigTextFull, out todaysSigTextFull);
            res = sigTextFull;
            return res;
        }

        /// <summary>
        /// Returns the pharmacist help text from CalculateDerivedFields, not the sig text. For
        /// ChangeRx, dates, quantity, unit of measure and the DAW/BMN flags are appended to it.
        /// </summary>
        public string CalculateSigText(SigwriterResultsDto dto, ePrescribeType prescribeType)
        {
            if (dto == null)
            {
                return string.Empty;
            }

            string res;
            string startText = dto.Instruction.StartText;
            string postActionText = dto.Instruction.PostActionText;
            string postDosageQuantityText = dto.Instruction.PostDosageQuantityText;
            string postDosageUnitText = dto.Instruction.PostDosageUnitText;
            string postRouteText = dto.Instruction.PostRouteText;
            string postFrequencyText = dto.Instruction.PostFrequencyText;
            string postPrnText = dto.Instruction.PostPrnText;
            string endText = dto.Instruction.EndText;
            string drug = dto.Drug.Description + ";";
            string action = dto.Instruction.Action != null ? dto.Instruction.Action.Name : string.Empty;
            string dosageQuantity = dto.Instruction.DosageQuantity;
            string dosageUnit = string.Empty;
            if (dto.Instruction.DosageUnit != null)
            {
                dosageUnit = dto.Instruction.DosageUnit.PatientInstructions == null ? dto.Instruction.DosageUnit.Name : dto.Instruction.DosageUnit.PatientInstructions;
            }

            string route = string.Empty;
            if (dto.Route != null)
            {
                route = dto.Route.PatientInstructions == null ? dto.Route.Name : dto.Route.PatientInstructions;
            }

            string frequency = string.Empty;
            if (dto.Instruction.Frequency != null)
            {
                frequency = dto.Instruction.Frequency.PatientInstructions == null ? dto.Instruction.Frequency.Name : dto.Instruction.Frequency.PatientInstructions;
            }

            string modifiersText = null;
            bool isPrn = dto.IsPrn;
            string prnReason = dto.PrnReason != null ? dto.PrnReason.Name : string.Empty;
            int? days = dto.Instruction.Days;
            int? refillQuantity = dto.RefillQuantity;
            string sigText;
            string pharmHelpText;
            string sigTextFull;
            string todaysSigTextFull;
            SIGDetail.CalculateDerivedFields(startText, postActionText, postDosageQuantityText, postDosageUnitText, postRouteText, postFrequencyText, postPrnText, endText, drug, action, dosageQuantity, dosageUnit, route, frequency, modifiersText, isPrn, prnReason, days, refillQuantity, out sigText, out pharmHelpText, out sigTextFull, out todaysSigTextFull);
            // The semicolon is added only to non-empty help text, so an empty help text does not
            // begin with a stray ";".
            if (!string.IsNullOrEmpty(pharmHelpText))
            {
                pharmHelpText = pharmHelpText + ";";
            }

            if (prescribeType == ePrescribeType.ChangeRx)
            {
                // The dates, quantity and UOM parts always appear, as placeholders when empty. DAW
                // and BMN are each prefixed with a space and then TrimEnd'd, so an absent flag
                // adds nothing. Example: help "X", BMN only, nothing else set gives "X; [? - ?]
                // Qty: ; UOM: ; BMN;".
                pharmHelpText = pharmHelpText + " " + GetStartStopDatesForSigText(dto) + " " + GetQuantityForSigText(dto) + " " + GetUomForSigText(dto) + (" " + GetDAWForSigText(dto)).TrimEnd() + (" " + GetBMNForSigText(dto)).TrimEnd();
            }

            return pharmHelpText.Trim();
        }

        /// <summary>
        /// Yields "N days;", or " days;" with no number when Days is unset.
        /// </summary>
        private string GetDurationForSigText(SigwriterResultsDto dto)
        {
            string durationText = " days;";
            if (dto.Instruction.Days.HasValue)
            {
                durationText = dto.Instruction.Days.ToString() + " days;";
            }
            return durationText;
        }

        /// <summary>
        /// The "Qty: ;" placeholder keeps the label even when TotalQuantity is empty or null.
        /// </summary>
        private string GetQuantityForSigText(SigwriterResultsDto dto)
        {
            string quantityText = "Qty: ;";
            if (!string.IsNullOrEmpty(dto.Instruction.TotalQuantity))
            {
                quantityText = "Qty: " + dto.Instruction.TotalQuantity + ";";
            }
            return quantityText;
        }

        /// <summary>
        /// Yields "Refills: N;", or the bare label when no refill quantity is set.
        /// </summary>
        private string GetRefillsForSigText(SigwriterResultsDto dto)
        {
            string refillsText = "Refills: ;";
            if (dto.RefillQuantity.HasValue)
            {
                refillsText = "Refills: " + dto.RefillQuantity.ToString() + ";";
            }
            return refillsText;
        }

        /// <summary>
        /// Renders "[start - stop]" with "?" for each missing side, and "[? - ?]" when both are
        /// missing. Dates use the current culture's short date format.
        /// </summary>
        private string GetStartStopDatesForSigText(SigwriterResultsDto dto)
        {
            string dateText = "[? - ?]";
            if (dto.Instruction.StartDate.HasValue || dto.Instruction.StopDate.HasValue)
            {
                dateText = "[";
                if (dto.Instruction.StartDate.HasValue)
                {
                    dateText = dateText + dto.Instruction.StartDate.Value.ToShortDateString();
                }
                else
                {
                    dateText += "?";
                }

                dateText += " - ";
                if (dto.Instruction.StopDate.HasValue)
                {
                    dateText += dto.Instruction.StopDate.Value.ToShortDateString();
                }
                else
                {
                    dateText += "?";
                }

                dateText += "]";
            }
            return dateText;
        }

        private string GetUomForSigText(SigwriterResultsDto dto)
        {
            string uom = "UOM: ;";
            if (dto.UnitOfMeasure != null)
            {
                uom = "UOM: " + dto.UnitOfMeasure.Name + ";";
            }
            return uom;
        }

        /// <summary>
        /// Returns an empty string when the flag is off, which the ChangeRx concatenation relies on
        /// to add no text.
        /// </summary>
        private string GetDAWForSigText(SigwriterResultsDto dto)
        {
            if (!dto.DispenseAsWritten)
            {
                return "";
            }

            return "DAW;";
        }

        /// <summary>
        /// Returns an empty string when the flag is off, matching the DAW part so the caller's
        /// TrimEnd drops the joining space.
        /// </summary>
        private string GetBMNForSigText(SigwriterResultsDto dto)
        {
            if (!dto.BrandMedicallyNecessary)
            {
                return "";
            }

            return "BMN;";
        }

        /// <summary>
        /// True only if every change item validates. Because of &amp;&amp; short-circuiting,
        /// validation stops calling the per-item check after the first failure, so later items are
        /// not validated at all.
        /// </summary>
        public bool ValidateChangeRx(Message_Electronic_Rx_Change_Request msg, Guid patientUid, Guid currentUserGuid)
        {
            bool result = true;
            foreach (MessageChangeRxData.ChangeRxItem cri in msg.MessageDataXML.ChangeRxItems)
            {
                result = result && ValidateChangeRx(msg.Context, cri, patientUid, currentUserGuid);
            }

            return result;
        }

        /// <summary>
        /// Same all-items rule and short-circuit as the plain ChangeRx overload, applied to
        /// prior-authorization requests.
        /// </summary>
        public bool ValidateChangeRx(Message_Electronic_Prior_Authorization_Info_Request msg, Guid patientUid, Guid currentUserGuid)
        {
            bool result = true;
            foreach (MessageChangeRxData.ChangeRxItem cri in msg.MessageDataXML.ChangeRxItems)
            {
                result = result && ValidateChangeRx(msg.Context, cri, patientUid, currentUserGuid);
            }

            return result;
        }

        /// <summary>
        /// Adjusts a single item in place. Prior Authorization and Prescriber Authorization request
        /// types are left as they are.
        /// </summary>
        public void SetAcceptWithChangesRequest(ObjectContext objectContext, MessageChangeRxData.ChangeRxItem changeRxItem, Guid patientUid)
        {
            if (changeRxItem.PharmacyRequestType == "Prior Authorization")
            {
                return;
            }

            if (changeRxItem.PharmacyRequestType == "Prescriber Authorization")
            {
                return;
            }

            // An Accept becomes AcceptWithChanges when no option index was chosen, or when
            // CanAccept rejects the chosen option. Any other AcceptChangeRequest value is left
            // unchanged.
            if (changeRxItem.AcceptChangeRequest == (int)MessageChangeRxData.AcceptChangeRequest.Accept)
            {
                if (changeRxItem.AcceptChangeRequestIndex == null)
                {
                    changeRxItem.AcceptChangeRequest = (int)MessageChangeRxData.AcceptChangeRequest.AcceptWithChanges;
                }
                else if (!CanAccept(objectContext, changeRxItem, patientUid))
                {
                    changeRxItem.AcceptChangeRequest = (int)MessageChangeRxData.AcceptChangeRequest.AcceptWithChanges;
                }
            }
        }

    }
}
