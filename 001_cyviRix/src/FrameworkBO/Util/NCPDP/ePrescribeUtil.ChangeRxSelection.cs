/*
 * Turns a pharmacy change request into a prescription draft and supports the steps around it.
 * SelectRequestedChangeRx checks each reference on a ChangeRxItem and picks one requested
 * medication by index. It looks that medication up in the drug view, builds a SigwriterResultsDto
 * through SigFromRxMedication and stores the result's XML back on the item.
 * SerializeVisitPrescriptionDto and DeserializeVisitPrescriptionDto share the same XML type-name
 * overrides, so a stored string can be read back. ScheduleEPCS works out a controlled-substance
 * schedule from the drug's federal class, the message and state tables, and the InitializeChangeRx
 * overloads prepare every item of a message that has no completion date.
 */
using AppService.Core.Models.Medication;
using AppService.Core.Models.Patients;
using AppService.Frameworks.Core.Extensions;
using cyviRix.Prm.BusinessObject;
using static cyviRix.Prm.BusinessObject.MessageChangeRxData;
using cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script;
using Neo.Core;
using Neo.Core.Qualifiers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace FrameworkBO.Util.NCPDP
{
    public partial class ePrescribeUtil
    {
        #region  SelectRequestedChangeRx

        /// <summary>
        /// Checks run in a fixed order, and the first one that fails adds one message to
        /// ValidationErrors and returns null. ValidationErrors is replaced at the start of each
        /// call, so errors from an earlier selection do not carry over. On success the item holds
        /// the new visit-medication id and the prescription XML, and the built DTO is returned.
        /// </summary>
        public static SigwriterResultsDto SelectRequestedChangeRx(ObjectContext objectContext, ChangeRxItem changeRxItem, int? acceptChangeRequestIndex, Guid patientUid)
        {
            changeRxItem.ValidationErrors = new List<string>();

            // A missing index also clears any stored prescription XML; the other failure paths
            // leave VisitPrescription as it was.
            if (!acceptChangeRequestIndex.HasValue)
            {
                changeRxItem.VisitPrescription = null;
                changeRxItem.ValidationErrors.Add("Medication not selected");
                return null;
            }

            // An empty Guid is rejected before any fetch; an empty id and an id with no matching
            // row both produce the same message.
            if (changeRxItem.RelPatientMedicationUid == Guid.Empty)
            {
                changeRxItem.ValidationErrors.Add("Medication not found in patient's history");
                return null;
            }
            var rpm = (new RelPatientMedicationFactory(objectContext)).FindObject(changeRxItem.RelPatientMedicationUid);
            if (rpm == null)
            {
                changeRxItem.ValidationErrors.Add("Medication not found in patient's history");
                return null;
            }

            if (patientUid == Guid.Empty)
            {
                changeRxItem.ValidationErrors.Add("Patient not found");
                return null;
            }
            var patient = (new PatientFactory(objectContext)).FindObject(patientUid);
            if (patient == null)
            {
                changeRxItem.ValidationErrors.Add("Patient not found");
                return null;
            }
            var vpi = patient.GetPrimaryInsurance(patient.Person.MainAccount.AccountUid);
            // The eligibility of the patient's main account goes into SigFromRxMedication along
            // with the provider and pharmacy.
            var pharmacyeRxEligibility = patient.Person.MainAccount.PatienteRxEligibility;

            if (changeRxItem.PharmacyUid == Guid.Empty)
            {
                changeRxItem.ValidationErrors.Add("Pharmacy not found");
                return null;
            }
            var pharmacy = (new ListPharmacyFactory(objectContext)).FindObject(changeRxItem.PharmacyUid);

            if (changeRxItem.ProviderUid == Guid.Empty)
            {
                changeRxItem.ValidationErrors.Add("Provider not found");
                return null;
            }
            var provider = (new ProviderFactory(objectContext)).FindObject(changeRxItem.ProviderUid);
            if (provider == null)
            {
                changeRxItem.ValidationErrors.Add("Provider not found");
                return null;
            }

            // The message, its body and its requested-medication array are each checked for null,
            // and all three cases give the same message.
            var rxMessage = changeRxItem.RxMessageFromChangeRxRequest;
            if (rxMessage == null)
            {
                changeRxItem.ValidationErrors.Add("Request message not found");
                return null;
            }
            if (rxMessage.Body == null)
            {
                changeRxItem.ValidationErrors.Add("Request message not found");
                return null;
            }
            if (rxMessage.Body.MedicationRequested == null)
            {
                changeRxItem.ValidationErrors.Add("Request message not found");
                return null;
            }
            var numberOfRequestedMedications = rxMessage.Body.MedicationRequested.Length;
            // The index is zero-based, so the array must hold at least index + 1 entries. With 2
            // requested medications, index 1 passes (2 < 2 is false) and index 2 fails (2 < 3).
            // The nullable comparison cannot be null here because the missing-index case returned
            // earlier.
            if (numberOfRequestedMedications < acceptChangeRequestIndex + 1)
            {
                changeRxItem.ValidationErrors.Add("Requested medication not found");
                return null;
            }

            // The cast cannot fail because the index was shown to have a value above.
            RxMedication medicationRequested = rxMessage.Body.MedicationRequested[(int)acceptChangeRequestIndex];
            if (medicationRequested == null)
            {
                changeRxItem.ValidationErrors.Add("Requested medication not found");
                return null;
            }

            // The index is recorded before the drug lookups, so the item keeps it even if a later
            // check fails.
            changeRxItem.AcceptChangeRequestIndex = acceptChangeRequestIndex;

            var medid = medicationRequested.GetMedId(objectContext);
            if (!medid.HasValue)
            {
                changeRxItem.ValidationErrors.Add("Requested medication is not in the FDB database");
                return null;
            }

            // The medication id is converted to a Guid string and passed as the "@uidlist"
            // parameter of the stored fetch.
            var viewSearchDrugsAndSigsCollection = (new ViewSearchDrugsAndSigsFactory(objectContext)).FetchEntityList(
                "LoadViewSearchDrugsAndSigs_UID", new object[] { "@uidlist", medid.Value.ToGuid().ToString() });

            if (viewSearchDrugsAndSigsCollection.Count == 0)
            {
                changeRxItem.ValidationErrors.Add("Requested medication not found in the FDB database");
                return null;
            }
            // Only the first row of the drug view is used, even when several come back.
            var drugAndSig = viewSearchDrugsAndSigsCollection[0];

            // A fresh Guid is made on every call, so each selection gets a new visit-medication
            // id. The same value is stored on the item and passed into SigFromRxMedication, so the
            // two stay linked.
            var relVisitMedicationUid = Guid.NewGuid();
            changeRxItem.RelVisitMedicationUid = relVisitMedicationUid;

            var visitPrescription = ePrescribeUtil.SigFromRxMedication(rpm, medicationRequested, drugAndSig, provider, pharmacy, pharmacyeRxEligibility, relVisitMedicationUid, changeRxItem.RefillQuantity);

            // FormularyResults is left out of the stored XML, so reading this string back yields a
            // DTO without formulary results.
            changeRxItem.VisitPrescription = ePrescribeUtil.SerializeVisitPrescriptionDto(visitPrescription, true);

            return visitPrescription;
        }

        #endregion

        /// <summary>
        /// Inserts a dot after the third character of an undotted code. For example "E119" becomes
        /// "E11.9". "E11.9" is returned unchanged because it already has a dot, "E11" is too short,
        /// and null or empty input comes back as given.
        /// </summary>
        private static string ICD10RestoreDot(string icd10)
        {
            if (string.IsNullOrEmpty(icd10)) return icd10;
            if (icd10.Contains(".")) return icd10;
            if (icd10.Length < 4) return icd10;
            return icd10.Substring(0, 3) + "." + icd10.Substring(3);
        }

        /// <summary>
        /// Matches the diagnoses sent with the requested medication against the diagnosis links of
        /// the patient's existing medication SIG. A code is kept only when the patient has a
        /// current, undeleted, non-problem history row for it, and the returned Uid is that row's
        /// id. Returns null, not an empty list, when nothing matches.
        /// </summary>
        private static List<PatientProblemDiagnosisDto> ProblemsFromMedicationRequested(RelPatientMedication rpm, RxMedication medicationRequested)
        {
            if (medicationRequested.Diagnosis == null) return null;

            var problems = new List<PatientProblemDiagnosisDto>();
            foreach (var d in medicationRequested.Diagnosis)
            {
                // Only diagnosis entries with ClinicalInformationQualifier "1" and, below, code
                // qualifier "ABF" are considered; the codes arrive without a dot and are dotted
                // before being compared with Code10.
                if (d.ClinicalInformationQualifier == "1")
                {
                    if (!string.IsNullOrEmpty(d?.Primary?.Code?.Code))
                    {
                        if (d.Primary.Code?.Qualifier == "ABF")
                        {
                            var code = ICD10RestoreDot(d?.Primary?.Code?.Code);
                            foreach (var rmd in rpm.MedicationSIG.RelMedicationDiagnosisMedicationSIG)
                            {
                                if (rmd.Code10 == code)
                                {
                                    // The break after the first link that has a history row means
                                    // each code is added at most once per diagnosis entry. Links
                                    // whose code has no history row are passed over, and the loop
                                    // goes on to the next link.
                                    var history = new PatientProblemDiagnosisHistoryFactory(rpm.Context).FindFirst("PatientUid = {0} and Code10 = {1} and IsCurrentHistoryRow = 1 and IsDelete = 0 and IsPatientProblem = 0", rpm.PatientUid, code);
                                    if (history != null)
                                    {
                                        problems.Add(new PatientProblemDiagnosisDto() { Description = rmd.CodeDescription, Icd10Code = code, IsProblem = false, Uid = history.PatientProblemDiagnosisHistoryUid });
                                        break;
                                    }
                                }
                            }
                            // This checks the whole list, not the current entry's primary match.
                            // Once any earlier entry has matched, a later entry's secondary code
                            // can be added even if its own primary found nothing.
                            if (problems.Count > 0)
                            {
                                if (!string.IsNullOrEmpty(d?.Secondary?.Code?.Code))
                                {
                                    if (d.Secondary.Code?.Qualifier == "ABF")
                                    {
                                        var code2 = ICD10RestoreDot(d?.Secondary?.Code?.Code);
                                        foreach (var rmd in rpm.MedicationSIG.RelMedicationDiagnosisMedicationSIG)
                                        {
                                            if (rmd.Code10 == code2)
                                            {
                                                var history = new PatientProblemDiagnosisHistoryFactory(rpm.Context).FindFirst("PatientUid = {0} and Code10 = {1} and IsCurrentHistoryRow = 1 and IsDelete = 0 and IsPatientProblem = 0", rpm.PatientUid, code2);
                                                if (history != null)
                                                {
                                                    problems.Add(new PatientProblemDiagnosisDto() { Description = rmd.CodeDescription, Icd10Code = code2, IsProblem = false, Uid = history.PatientProblemDiagnosisHistoryUid });
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (problems.Count == 0) return null;
            return problems;
        }


        /// <summary>
        /// Several DTO classes share simple names (DrugDto, ResponseDto, MedicationDto, MetricDto)
        /// across namespaces. XmlSerializer needs distinct XML type names for them, so each one is
        /// renamed here. DeserializeVisitPrescriptionDto repeats the same renames; a change to one
        /// list must be made in the other, or stored strings will not read back.
        /// </summary>
        public static string SerializeVisitPrescriptionDto(SigwriterResultsDto dto, bool suppressFormularyResults = false)
        {
            var attrs = new XmlAttributeOverrides();
            attrs.Add(typeof(AppService.Core.Models.Medication.DrugDto),
            new XmlAttributes()
            {
                XmlType = new XmlTypeAttribute("AppServiceDrugDto")
            });

            attrs.Add(typeof(AppService.Core.Models.Surescripts.Medication.DrugDto),
            new XmlAttributes()
            {
                XmlType = new XmlTypeAttribute("FormularyDrugDto")
            });

            attrs.Add(typeof(AppService.Core.Models.Surescripts.RFS.ResponseDto),
            new XmlAttributes()
            {
                XmlType = new XmlTypeAttribute("RFSResponseDto")
            });

            attrs.Add(typeof(AppService.Core.Models.Surescripts.PMBC.ResponseDto),
            new XmlAttributes()
            {
                XmlType = new XmlTypeAttribute("PMBCResponseDto")
            });

            attrs.Add(typeof(AppService.Core.Models.Surescripts.RFS.MedicationDto),
            new XmlAttributes()
            {
                XmlType = new XmlTypeAttribute("RFSMedicationDto")
            });

            attrs.Add(typeof(AppService.Core.Models.Surescripts.PMBC.MedicationDto),
            new XmlAttributes()
            {
                XmlType = new XmlTypeAttribute("PMBCMedicationDto")
            });

            attrs.Add(typeof(AppService.Core.Models.Surescripts.RFS.MetricDto),
            new XmlAttributes()
            {
                XmlType = new XmlTypeAttribute("RFSMetricDto")
            });

            attrs.Add(typeof(AppService.Core.Models.Surescripts.PMBC.MetricDto),
            new XmlAttributes()
            {
                XmlType = new XmlTypeAttribute("PMBCMetricDto")
            });

            if (suppressFormularyResults)
            {
                // XmlIgnore on SigwriterResultsDto.FormularyResults drops that member from the
                // output entirely.
                attrs.Add(typeof(AppService.Core.Models.Medication.SigwriterResultsDto), "FormularyResults", new XmlAttributes { XmlIgnore = true });
            }

            // The serializer is built on every call from the override set above.
            XmlSerializer serializer = new XmlSerializer(typeof(SigwriterResultsDto), attrs);
            using (var stream = new MemoryStream())
            {
                using (var stringWriter = new StreamWriter(stream, System.Text.Encoding.ASCII))
                {
                    serializer.Serialize(stringWriter, dto);
                    // The text is written as ASCII and read back with the same encoding. Parsing
                    // it into an XElement and calling ToString returns indented XML without the
                    // XML declaration.
                    return System.Xml.Linq.XElement.Parse(System.Text.Encoding.ASCII.GetString(stream.ToArray())).ToString();
                }
            }
        }

        /// <summary>
        /// Uses the same renames as serialization but never ignores FormularyResults, so that
        /// element is read if the string contains it.
        /// </summary>
        public static SigwriterResultsDto DeserializeVisitPrescriptionDto(string visitPrescription)
        {

            var attrs = new XmlAttributeOverrides();
            attrs.Add(typeof(AppService.Core.Models.Medication.DrugDto),
            new XmlAttributes()
            {
                XmlType = new XmlTypeAttribute("AppServiceDrugDto")
            });

            attrs.Add(typeof(AppService.Core.Models.Surescripts.Medication.DrugDto),
            new XmlAttributes()
            {
                XmlType = new XmlTypeAttribute("FormularyDrugDto")
            });

            attrs.Add(typeof(AppService.Core.Models.Surescripts.RFS.ResponseDto),
            new XmlAttributes()
            {
                XmlType = new XmlTypeAttribute("RFSResponseDto")
            });

            attrs.Add(typeof(AppService.Core.Models.Surescripts.PMBC.ResponseDto),
            new XmlAttributes()
            {
                XmlType = new XmlTypeAttribute("PMBCResponseDto")
            });

            attrs.Add(typeof(AppService.Core.Models.Surescripts.RFS.MedicationDto),
            new XmlAttributes()
            {
                XmlType = new XmlTypeAttribute("RFSMedicationDto")
            });

            attrs.Add(typeof(AppService.Core.Models.Surescripts.PMBC.MedicationDto),
            new XmlAttributes()
            {
                XmlType = new XmlTypeAttribute("PMBCMedicationDto")
            });

            attrs.Add(typeof(AppService.Core.Models.Surescripts.RFS.MetricDto),
            new XmlAttributes()
            {
                XmlType = new XmlTypeAttribute("RFSMetricDto")
            });

            attrs.Add(typeof(AppService.Core.Models.Surescripts.PMBC.MetricDto),
            new XmlAttributes()
            {
                XmlType = new XmlTypeAttribute("PMBCMetricDto")
            });

            XmlSerializer serializer = new XmlSerializer(typeof(SigwriterResultsDto), attrs);
            using (MemoryStream stream = new MemoryStream(System.Text.Encoding.ASCII.GetBytes(visitPrescription)))
            {
                return (SigwriterResultsDto) serializer.Deserialize(stream);
            }
        }

        /// <summary>
        /// Accepting is allowed only when the reason text is exactly String.Empty; a null reason
        /// counts as not acceptable.
        /// </summary>
        public static bool CanAccept(ObjectContext objectContext, ChangeRxItem changeRxItem, Guid patientUid)
        {
            return ReasonAcceptNotAvailable(objectContext, changeRxItem, patientUid) == String.Empty;
        }

        /// <summary>
        /// Returns the schedule as a string. A federal class of "0" to "5" is the starting value,
        /// and any other class text is returned unchanged. A positive schedule from the message
        /// replaces 0 or any higher value. State schedule rows for the drug then lower it further.
        /// For example, federal "3" with a message schedule of 2 gives 2, and state rows of 2 and 4
        /// would keep it at 2.
        /// </summary>
        private static string ScheduleEPCS(SigwriterResultsDto visitPrescriptionDto, RxMedication selectedMedication, RxPatient rxPatient, Patient patient)
        {
            int defaultSchedule;
            switch (visitPrescriptionDto.Drug.FederalDeaClassCode)
            {
                case "0":
                    defaultSchedule = 0;
                    break;
                case "1":
                    defaultSchedule = 1;
                    break;
                case "2":
                    defaultSchedule = 2;
                    break;
                case "3":
                    defaultSchedule = 3;
                    break;
                case "4":
                    defaultSchedule = 4;
                    break;
                case "5":
                    defaultSchedule = 5;
                    break;
                default:
                    return visitPrescriptionDto.Drug.FederalDeaClassCode;
            }
            if (selectedMedication != null)
            {
                var schedule = selectedMedication.GetDEASchedule();
                if (!string.IsNullOrEmpty(schedule))
                {
                    // The message's schedule code is converted to a number before it is compared
                    // with the federal class.
                    var scheduleNumber = MedicationSIG.Code2ScheduleNumber(schedule);
                    if (defaultSchedule == 0)
                    {
                        defaultSchedule = scheduleNumber;
                    }
                    // Requiring scheduleNumber > 0 stops a zero from the message from clearing a
                    // schedule that is already set.
                    if (defaultSchedule > scheduleNumber && scheduleNumber > 0)
                    {
                        defaultSchedule = scheduleNumber;
                    }
                }
            }
            // Without a drug name id (MnId) there is nothing to look up in the state tables, so
            // the current value is returned.
            if (visitPrescriptionDto == null)
            {
                return defaultSchedule.ToString();
            }
            if (visitPrescriptionDto.Drug == null)
            {
                return defaultSchedule.ToString();
            }
            if (!visitPrescriptionDto.Drug.MnId.HasValue)
            {
                return defaultSchedule.ToString();
            }
            // States are collected without repeats: the patient's home state in upper case, then
            // the pharmacy state, then the state from the message's patient address.
            var statesToSearch = new List<string>();
            if (!string.IsNullOrEmpty(patient.Person.Address1.State))
            {
                statesToSearch.Add(patient.Person.Address1.State.ToUpper());
            }
            if (visitPrescriptionDto != null && visitPrescriptionDto.Pharmacy != null && visitPrescriptionDto.Pharmacy.MasterPharmacy != null)
            {
                if (!visitPrescriptionDto.Pharmacy.MasterPharmacy.MailOrderEnabled && !string.IsNullOrEmpty(visitPrescriptionDto.Pharmacy.MasterPharmacy.Address.State)
                    && !statesToSearch.Contains(visitPrescriptionDto.Pharmacy.MasterPharmacy.Address.State.ToUpper()))
                {
                    // Only add this state if this is not a mail order pharmacy.
                    statesToSearch.Add(visitPrescriptionDto.Pharmacy.MasterPharmacy.Address.State.ToUpper());
                }
            }
            // The message's state is compared and added as given, without upper-casing.
            if (rxPatient != null && rxPatient.Person != null && rxPatient.Person.Address != null && !string.IsNullOrEmpty(rxPatient.Person.Address.StateProvince)
                && !statesToSearch.Contains(rxPatient.Person.Address.StateProvince))
            {
                statesToSearch.Add(rxPatient.Person.Address.StateProvince);
            }
            if (statesToSearch.Count == 0)
            {
                return defaultSchedule.ToString();
            }
            // MnId is converted to a Guid to match DrugNameUid in the state schedule table.
            var drugUid = (visitPrescriptionDto.Drug.MnId).Value.ToGuid();
            // Only state rows with a schedule from 1 to 5 and a state in the list are fetched.
            var qualifier = new DynamicQualifier();
            qualifier.AppendCondition("DrugNameUid", DynamicQualifier.ComparisonType.Equals, drugUid);
            qualifier.AppendCondition("MedicationStateScheduled.Schedule", DynamicQualifier.ComparisonType.GreaterThanOrEquals, 1);
            qualifier.AppendCondition("MedicationStateScheduled.Schedule", DynamicQualifier.ComparisonType.LessThanOrEquals, 5);
            qualifier.AppendMultipleOrCondition("MedicationStateScheduled.State", DynamicQualifier.ComparisonType.Equals, statesToSearch.ToArray());
            var entityCollection = new Neo.Core.FetchSpecification<RelMedicationStateScheduledDrugName>(patient.Context)
            {
                Qualifier = qualifier.Qualifer
            }.GetObjects(false);
            foreach (RelMedicationStateScheduledDrugName drugNameStateSchedule in entityCollection)
            {
                // Any state row replaces a 0 start value; otherwise the lowest schedule found
                // wins. For example, a start of 0 with a single row of 4 returns "4".
                if (defaultSchedule == 0 || defaultSchedule > drugNameStateSchedule.MedicationStateScheduled.Schedule)
                {
                    defaultSchedule = drugNameStateSchedule.MedicationStateScheduled.Schedule;
                }
            }
            return defaultSchedule.ToString();
        }

        /// <summary>
        /// Items are prepared only when DateCompletedNull has no value. For each item the per-item
        /// InitializeChangeRx runs first, then SetChangeRxWarnings with the message's creation
        /// time, both on the same item.
        /// </summary>
        public static void InitializeChangeRx(Message_Electronic_Rx_Change_Request msg, Guid patientUid)
        {
            if (!msg.DateCompletedNull.HasValue)
            {
                foreach (ChangeRxItem changeRxItem in msg.MessageDataXML.ChangeRxItems)
                {
                    ePrescribeUtil.InitializeChangeRx(msg.Context, changeRxItem, patientUid);
                    ePrescribeUtil.SetChangeRxWarnings(msg.Context, changeRxItem, patientUid, msg.CreatedDateTime);
                }
            }
        }

        /// <summary>
        /// Same steps as the change-request overload, for prior-authorization info messages.
        /// </summary>
        public static void InitializeChangeRx(Message_Electronic_Prior_Authorization_Info_Request msg, Guid patientUid)
        {
            if (!msg.DateCompletedNull.HasValue)
            {
                foreach (ChangeRxItem changeRxItem in msg.MessageDataXML.ChangeRxItems)
                {
                    ePrescribeUtil.InitializeChangeRx(msg.Context, changeRxItem, patientUid);
                    ePrescribeUtil.SetChangeRxWarnings(msg.Context, changeRxItem, patientUid, msg.CreatedDateTime);
                }
            }
        }

        /// <summary>
        /// Clears an item's selection fields: ids become Guid.Empty, nullable values become null,
        /// DAW and CanAccept become false, and a new empty Warnings list is set. ValidationErrors,
        /// VisitPrescription and AcceptChangeRequestIndex are left as they are.
        /// </summary>
        private static void ResetChangeRx(ChangeRxItem changeRxItem)
        {
            changeRxItem.medid = null;
            changeRxItem.RelPatientMedicationUid = Guid.Empty;
            changeRxItem.MedicationSIGUid = Guid.Empty;
            changeRxItem.ServiceSiteUid = Guid.Empty;
            changeRxItem.RefillQuantity = null;
            changeRxItem.DAW = false;
            changeRxItem.CanAccept = false;
            changeRxItem.Warnings = new List<string>();
            changeRxItem.PharmacyRequestType = null;
            changeRxItem.PharmacyRequestNote = null;
            changeRxItem.RelVisitMedicationUid = Guid.Empty;
        }
    }
}
