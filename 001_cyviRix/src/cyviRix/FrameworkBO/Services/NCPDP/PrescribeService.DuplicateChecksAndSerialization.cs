using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using System.Linq;
using cyviRix.Prm.BusinessObject;
using Neo.Framework;
using Neo.Core;
using Neo.Core.Qualifiers;
using cyviRix.Framework.NeoWrapper;
using cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using log4net;
using System.Transactions;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.IO.Compression;

namespace cyviRix.FrameworkBO.Services.NCPDP
{
    public partial class PrescribeService : IPrescribeService
    {
        /// <summary>
        /// Returns null when the site id is empty, when the site has no cover-sheet group, or when
        /// the group has no item flagged as the default.
        /// </summary>
        private Prm.BusinessObject.ListFaxCoverSheet GetDefaultCoverSheet(RelVisitMedication rvm, Guid serviceSiteUid)
        {
            Prm.BusinessObject.ListFaxCoverSheet defaultCoverSheet = null;
            if (serviceSiteUid != Guid.Empty)
            {
                //default cover sheet group and cover sheet
                RelServiceSiteFaxCoverSheetGroupFactory defaultCoverSheetGroupFactory = new RelServiceSiteFaxCoverSheetGroupFactory(rvm.Context);
                RelServiceSiteFaxCoverSheetGroup defaultCoverSheetGroup = defaultCoverSheetGroupFactory.FindFirst("ServiceSiteUid={0}", serviceSiteUid);
                FaxCoverSheetItemFactory coverSheetItemFactory = new FaxCoverSheetItemFactory(rvm.Context);
                if (defaultCoverSheetGroup != null && defaultCoverSheetGroup.FaxCoverSheetGroupUid != Guid.Empty)
                {
                    FaxCoverSheetItem coverSheetItem = coverSheetItemFactory.FindFirst("FaxCoverSheetGroupUid={0} and DefaultCoverSheet={1}", defaultCoverSheetGroup.FaxCoverSheetGroupUid, true);
                    if (coverSheetItem != null)
                        defaultCoverSheet = coverSheetItem.FaxCoverSheet;
                }
            }
            return defaultCoverSheet;
        }

        /// <summary>
        /// Searches the visit and patient medication history for duplicate prescriptions.  A duplicate is determined by visit
        /// and patient (same medication and SIG, started within 3 days of each other).  
        /// </summary>
        /// <param name="rvm">RelVisitMedication with the FDB_MEDID and FullTextSIG set</param>
        /// <returns></returns>
        public List<string> ValidateDuplicateScript(RelVisitMedication rvm)
        {
            List<string> resutList = new List<string>();

            // An empty list means no duplicates. Callers cannot tell a null input apart from a
            // clean result.
            if (rvm == null) return resutList;

            //Bypass duplicate check for a med wihtout FDB_MEDID(NDC)
            if (rvm.MedicationSIG.FDB_MEDID == 0) return resutList;

            //Search the visit
            RelVisitMedicationFactory rvmFactory = new RelVisitMedicationFactory(rvm.Context);
            //Duplicates will be determined by FDB_MEDID and the SIG so long as they have the same visit and duration
            //Don't check deleted ones as they should be ignored here
            IEntityObjectList<RelVisitMedication> rvmColl = rvmFactory.Find("RelVisitMedicationUid != {0} AND VisitUid = {1} AND IsDelete = {2}  AND MedicationSIG.FDB_MEDID = {3} AND MedicationSIG.FullTextSIG = {4} AND MedicationSIG.OverallStartDate >= {5} AND MedicationSIG.OverallStartDate <= {6}",
                                            rvm.RelVisitMedicationUid, rvm.VisitUid, false, rvm.MedicationSIG.FDB_MEDID, rvm.MedicationSIG.FullTextSIG, rvm.MedicationSIG.OverallStartDate.AddDays(-3), rvm.MedicationSIG.OverallStartDate.AddDays(3));

            foreach (RelVisitMedication existingRvm in rvmColl)
            {
                // A match also needs both SIGs to agree on whether a detail duration is set. If
                // only one of them has a duration, the two are not treated as duplicates.
                if (existingRvm.MedicationSIG.DetailDurationNull == rvm.MedicationSIG.DetailDurationNull)
                {
                    resutList.Add("Duplicate script detected in visit");
                    // One message per scope is enough. The list holds at most two entries: one for
                    // the visit and one for the patient.
                    break; //out of loop
                }
            }
            //Search patient history
            //Duplicates will be determined by FDB_MEDID, the SIG and the duration
            RelPatientMedicationFactory rpmFactory = new RelPatientMedicationFactory(rvm.Context);
            // Patient history excludes this visit, since the visit check above already covers it.
            // "RelVisitMedicationUid != Guid.Empty" limits the search to patient meds that are
            // linked to some visit order.
            IEntityObjectList<RelPatientMedication> rpmColl = rpmFactory.Find("PatientUid = {0} AND RelVisitMedicationUid != {1} AND RelVisitMedication.VisitUid != {2} AND MedicationSIG.FDB_MEDID = {3} AND MedicationSIG.FullTextSIG = {4} AND MedicationSIG.OverallStartDate >= {5} AND MedicationSIG.OverallStartDate <= {6}",
                                        rvm.Visit.PatientUid, Guid.Empty, rvm.VisitUid, rvm.MedicationSIG.FDB_MEDID, rvm.MedicationSIG.FullTextSIG, rvm.MedicationSIG.OverallStartDate.AddDays(-3), rvm.MedicationSIG.OverallStartDate.AddDays(3));

            foreach (RelPatientMedication existingRpm in rpmColl)
            {
                // Refilled, Deleted and RxChange orders are not counted. A refill or change of the
                // same drug would otherwise report its own predecessor as a duplicate.
                if (existingRpm.MedicationSIG.DetailDurationNull == rvm.MedicationSIG.DetailDurationNull
                    && existingRpm.MedicationSIG.DiscontinueReasonUid != SystemGuid.DiscontinueReason_Refilled
                    && existingRpm.MedicationSIG.DiscontinueReasonUid != SystemGuid.DiscontinueReason_Deleted
                    && existingRpm.MedicationSIG.DiscontinueReasonUid != SystemGuid.DiscontinueReason_RxChange)
                {
                    resutList.Add("Duplicate script was prescribed for patient");
                    break; //out of loop
                }
            }
            return resutList;
        }

        public void CheckForLaterDiscontinue(Guid PatientOriginalNewRXUid, RelPatientMedication _pharmacyRequestedMedication, IEntityObjectList<ViewFindNDC> ndcList, ref string warningText)
        {
            // With no original NewRx to compare against, no warning is added. warningText is
            // appended to with a CRLF separator and never cleared, so callers can collect several
            // warnings in one string.
            if (PatientOriginalNewRXUid != Guid.Empty)
            {
                //Check for a discontinue for a patient medication
                NeoDate discontinueDate = NeoDate.Null;

                //Has this rpm been discontinued?
                if (_pharmacyRequestedMedication.MedicationSIG.DiscontinueReasonUid != Guid.Empty
                    && _pharmacyRequestedMedication.MedicationSIG.DiscontinueReasonUid != SystemGuid.DiscontinueReason_Refilled
                    && _pharmacyRequestedMedication.MedicationSIG.DiscontinueReasonUid != SystemGuid.DiscontinueReason_Deleted)
                {
                    if (!string.IsNullOrEmpty(warningText))
                        warningText += "\r\n";
                    warningText += "Warning: Pharmacy requested medication being refilled was " +
                        "Discontinued.  Reason: " + _pharmacyRequestedMedication.MedicationSIG.DiscontinueReason.Name;
                    if (!string.IsNullOrEmpty(_pharmacyRequestedMedication.Notes))
                        warningText += " (" + _pharmacyRequestedMedication.Notes + ")";

                }
                else //RPM hasn't been discontinued, see if other medication has been prescribed before the requested med
                {
                    //Check for a more recent discontinue on a related medication
                    RelPatientMedicationFactory patientMedicationFactory = new RelPatientMedicationFactory(_pharmacyRequestedMedication.Context);


                    //Do this for all patient medication regardless of discontinue, since a new med with no other copmarison point
                    //was causing issues where a refill shouldn't happen.

                    DynamicQualifier dynamicQualifier = new DynamicQualifier();
                    dynamicQualifier.AppendCondition("PatientUid", DynamicQualifier.ComparisonType.Equals, _pharmacyRequestedMedication.PatientUid);

                    FetchSpecification fs = new FetchSpecification(typeof(RelPatientMedication));
                    fs.Qualifier = dynamicQualifier.Qualifer;
                    fs.Spans = new string[] {
                        "MedicationSIG",
                        "MedicationSIG.SIGDetailMedicationSIG",
                        "MedicationSIG.RelMedicationDiagnosisMedicationSIG",
                        "MedicationSIG.RelMedicationDiagnosisMedicationSIG.ListDiagnosis",
                        "RelVisitMedication",
                        "RelVisitMedication.MedicationSIG",
                        "RelVisitMedication.MedicationSIG.SIGDetailMedicationSIG",
                        "RelVisitMedication.MedicationSIG.RelMedicationDiagnosisMedicationSIG",
                        "RelVisitMedication.MedicationSIG.RelMedicationDiagnosisMedicationSIG.ListDiagnosis",
                        "ViewPatientMedicationHistoryRelPatientMedication"
                    };
                    IEntityObjectList<RelPatientMedication> rpmList = patientMedicationFactory.Find(fs);

                    // The ascending sort makes discontinueDate move forward only. It also means
                    // the first discontinued later order found is the earliest one.
                    rpmList.Sort("ActiveDate", SortDirection.Ascending);
                    foreach (RelPatientMedication rpm in rpmList)
                    {
                        // Only orders dated after the requested one count. Orders must be live,
                        // coded (FDB_MEDID > 0) and carry SIG detail rows. Without the detail-row
                        // check, bare or incomplete orders would count as later prescriptions.
                        if (rpm != null && rpm.MedicationSIG != null && rpm.MedicationSIG.SIGDetailMedicationSIG != null && rpm.MedicationSIG.SIGDetailMedicationSIG.Count > 0
                            && !rpm.IsDeleted && rpm.MedicationSIG.FDB_MEDID > 0 && _pharmacyRequestedMedication.ActiveDate < rpm.ActiveDate)
                        {
                            //Check if the medication is a DAW, if the ViewFindNDC is a DAW, and if these happen to be the same
                            //drug, WITHOUT A DAW, the medication SHOULD be refilled.

                            bool medSigDAW = rpm.MedicationSIG.DispenseAsWritten;

                            foreach (ViewFindNDC vNDC in ndcList)
                            {
                                //medid or alt_medid
                                if (vNDC.medid == rpm.MedicationSIG.FDB_MEDID || vNDC.alt_medid == rpm.MedicationSIG.FDB_MEDID)
                                {
                                    // Passes when the request itself is dispense-as-written, or
                                    // when neither side is. It fails only when the history order
                                    // is dispense-as-written and the requested drug is not. A
                                    // plain request is then not blocked by a later
                                    // dispense-as-written order of the same drug.
                                    if (vNDC.DispenseAsWritten || !(vNDC.DispenseAsWritten | medSigDAW))
                                    {

                                        //Iterate over the RPM hisotry to identify if the current RPM has a discontinue reason
                                        if (rpm.MedicationSIG.DiscontinueReasonUid != Guid.Empty
                                            && rpm.MedicationSIG.DiscontinueReasonUid != SystemGuid.DiscontinueReason_Refilled
                                            && rpm.MedicationSIG.DiscontinueReasonUid != SystemGuid.DiscontinueReason_Deleted)
                                        {
                                            if (!string.IsNullOrEmpty(warningText))
                                                warningText += "\r\n";
                                            warningText += "Warning: Pharmacy requested medication being refilled was " +
                                                "Discontinued.  Reason: " + rpm.MedicationSIG.DiscontinueReason.Name;
                                            if (!string.IsNullOrEmpty(rpm.Notes))
                                                warningText += " (" + rpm.Notes + ")";

                                            // Returns on the first later matching order that is
                                            // discontinued. Later orders are never examined, and
                                            // the "older date" warning below is not added.
                                            return;
                                        }

                                        // Keeps the newest matching ActiveDate. rpmList is sorted
                                        // ascending, so this ends as the latest later order that
                                        // matched the NDC list and was not discontinued.
                                        if (discontinueDate < rpm.ActiveDate)
                                            discontinueDate = rpm.ActiveDate;
                                    }
                                }
                            }
                        }
                    }
                    if (discontinueDate != NeoDate.Null)
                    {
                        if (!string.IsNullOrEmpty(warningText))
                            warningText += "\r\n";
                        warningText += "Warning: Pharmacy requested medication for an older date (" +
                            _pharmacyRequestedMedication.ActiveDate.ToShortDateString() + ").   A later prescription for " +
                            "the medication was found (" + discontinueDate.ToShortDateString() + ").";
                    }
                }
            }
        }

        /// <summary>
        /// Find the medication order to which conflicting NDCs should be attached.
        /// This order is hould be the NEWEST order for the medication
        /// </summary>
        /// <param name="_pharmacyRequestedMedication"></param>
        /// <param name="ndcString"></param>
        /// <returns></returns>
        public Guid AutomapMedicationNDCConflict(RelPatientMedication _pharmacyRequestedMedication, string ndcString)
        {

            // Uses a child context so that the entities loaded by the stored procedure stay out of
            // the caller's context.
            using (ObjectContext context = ObjectContextFactory.CreateChildContext(_pharmacyRequestedMedication.Context, "CheckNDC"))
            {
                //Find the medication order to which conflicting NDCs should be attached.  This order should be the NEWEST order
                //for the medication
                RelPatientMedicationFactory rpmFactory = new RelPatientMedicationFactory(context);
                IEntityObjectList<RelPatientMedication> rpmList = rpmFactory.FetchEntityList(
                        "LoadViewFindNDC",
                        new object[] { "@ndc", ndcString, "@medid", _pharmacyRequestedMedication.MedicationSIG.FDB_MEDID, "@patientuid", _pharmacyRequestedMedication.PatientUid });

                // Sorted descending, so this returns the newest order that is newer than the
                // requested one. Guid.Empty means no later order was found.
                rpmList.Sort("ActiveDate", SortDirection.Descending);
                foreach (RelPatientMedication patMed in rpmList)
                {
                    //rpm active date is calculated property in some cases in RelPatientMedication based on RelVisitMedication RxWrittenDate. Preferable
                    //to save rpmUid instead of writing logic to compare strictly on date as we want newest med.
                    if (patMed.ActiveDate > _pharmacyRequestedMedication.ActiveDate)
                        return patMed.RelPatientMedicationUid;
                }
            }

            return Guid.Empty;
        }

        /// <summary>
        ///  Returns the number of hours after which a refill response is considered stale,
        ///  read once from the product parameters (48 if the parameter is missing).
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public int GetRefillResponseHoursStale(ObjectContext context)
        {
            // The cached value lives in a static field, so it is read from the database once for
            // all service instances. Later changes to the parameter are not seen until the
            // application restarts.
            if (refillResponseHoursStale.HasValue)
                return refillResponseHoursStale.Value;
            else
            {
                Prm.BusinessObject.ListProductParameterFactory factory = new Prm.BusinessObject.ListProductParameterFactory(context);
                var parameter = factory.FindFirst("ParameterName = {0}", "eRx.RefillResponseHoursStale");
                // IntegerValue is stored as it is, with no range check. A stored 0 or a negative
                // value is used as given.
                if (parameter != null)
                    refillResponseHoursStale = parameter.IntegerValue;
                else
                    refillResponseHoursStale = 48;
            }

            return refillResponseHoursStale.Value;
        }

        private static XmlSerializer visitPrescriptionSerializer;
        private static XmlSerializer visitPrescriptionSerializerNoFormulary;
        private static readonly object visitPrescriptionSerializerLock = new object();

        public string SerializeVisitPrescriptionDto(AppService.Core.Models.Medication.SigwriterResultsDto dto, bool suppressFormularyResults = false)
        {
            // The model has several classes that share a simple name, such as two DrugDto classes
            // and RFS/PMBC response, medication and metric DTOs. XmlSerializer rejects duplicate
            // XML type names, so each one gets a distinct name. DeserializeVisitPrescriptionDto
            // must use the same overrides, or stored XML will not read back.
            XmlAttributeOverrides overrides = new XmlAttributeOverrides();
            overrides.Add(typeof(AppService.Core.Models.Medication.DrugDto), new XmlAttributes() { XmlType = new XmlTypeAttribute("AppServiceDrugDto") });
            overrides.Add(typeof(AppService.Core.Models.Surescripts.Medication.DrugDto), new XmlAttributes() { XmlType = new XmlTypeAttribute("FormularyDrugDto") });
            overrides.Add(typeof(AppService.Core.Models.Surescripts.RFS.ResponseDto), new XmlAttributes() { XmlType = new XmlTypeAttribute("RFSResponseDto") });
            overrides.Add(typeof(AppService.Core.Models.Surescripts.PMBC.ResponseDto), new XmlAttributes() { XmlType = new XmlTypeAttribute("PMBCResponseDto") });
            overrides.Add(typeof(AppService.Core.Models.Surescripts.RFS.MedicationDto), new XmlAttributes() { XmlType = new XmlTypeAttribute("RFSMedicationDto") });
            overrides.Add(typeof(AppService.Core.Models.Surescripts.PMBC.MedicationDto), new XmlAttributes() { XmlType = new XmlTypeAttribute("PMBCMedicationDto") });
            overrides.Add(typeof(AppService.Core.Models.Surescripts.RFS.MetricDto), new XmlAttributes() { XmlType = new XmlTypeAttribute("RFSMetricDto") });
            overrides.Add(typeof(AppService.Core.Models.Surescripts.PMBC.MetricDto), new XmlAttributes() { XmlType = new XmlTypeAttribute("PMBCMetricDto") });
            
            // Leaves FormularyResults out of the output. Reading this XML back gives a DTO whose
            // FormularyResults is left unset.
            if (suppressFormularyResults)
            {
                XmlAttributes formularyResultsIgnore = new XmlAttributes();
                formularyResultsIgnore.XmlIgnore = true;
                overrides.Add(typeof(AppService.Core.Models.Medication.SigwriterResultsDto), "FormularyResults", formularyResultsIgnore);
            }
            
            XmlSerializer xmlSerializer;
            lock (visitPrescriptionSerializerLock)
            {
                if (suppressFormularyResults)
                    xmlSerializer = visitPrescriptionSerializerNoFormulary ?? (visitPrescriptionSerializerNoFormulary = new System.Xml.Serialization.XmlSerializer(typeof(AppService.Core.Models.Medication.SigwriterResultsDto), overrides));
                else
                    xmlSerializer = visitPrescriptionSerializer ?? (visitPrescriptionSerializer = new System.Xml.Serialization.XmlSerializer(typeof(AppService.Core.Models.Medication.SigwriterResultsDto), overrides));
            }
            
            using (MemoryStream ms = new MemoryStream())
            {
                // ASCII encoding turns any non-ASCII character in drug names or SIG text into '?'
                // in both directions.
                using (StreamWriter sw = new StreamWriter(ms, Encoding.ASCII))
                {
                    xmlSerializer.Serialize(sw, dto);

                    // The MemoryStream is read before the StreamWriter is disposed, so the XML
                    // must already be flushed to ms by Serialize. Parsing and re-emitting through
                    // XElement drops the XML declaration and indents the output.
                    XElement xe = XElement.Parse(Encoding.ASCII.GetString(ms.ToArray()));

                    return xe.ToString();
                }
            }
        }

        public AppService.Core.Models.Medication.SigwriterResultsDto DeserializeVisitPrescriptionDto(string visitPrescription)
        {
            XmlAttributeOverrides overrides = new XmlAttributeOverrides();
            overrides.Add(typeof(AppService.Core.Models.Medication.DrugDto), new XmlAttributes() { XmlType = new XmlTypeAttribute("AppServiceDrugDto") });
            overrides.Add(typeof(AppService.Core.Models.Surescripts.Medication.DrugDto), new XmlAttributes() { XmlType = new XmlTypeAttribute("FormularyDrugDto") });
            overrides.Add(typeof(AppService.Core.Models.Surescripts.RFS.ResponseDto), new XmlAttributes() { XmlType = new XmlTypeAttribute("RFSResponseDto") });
            overrides.Add(typeof(AppService.Core.Models.Surescripts.PMBC.ResponseDto), new XmlAttributes() { XmlType = new XmlTypeAttribute("PMBCResponseDto") });
            overrides.Add(typeof(AppService.Core.Models.Surescripts.RFS.MedicationDto), new XmlAttributes() { XmlType = new XmlTypeAttribute("RFSMedicationDto") });
            overrides.Add(typeof(AppService.Core.Models.Surescripts.PMBC.MedicationDto), new XmlAttributes() { XmlType = new XmlTypeAttribute("PMBCMedicationDto") });
            overrides.Add(typeof(AppService.Core.Models.Surescripts.RFS.MetricDto), new XmlAttributes() { XmlType = new XmlTypeAttribute("RFSMetricDto") });
            overrides.Add(typeof(AppService.Core.Models.Surescripts.PMBC.MetricDto), new XmlAttributes() { XmlType = new XmlTypeAttribute("PMBCMetricDto") });
            
            XmlSerializer xmlSerializer;
            lock (visitPrescriptionSerializerLock)
            {
                xmlSerializer = visitPrescriptionSerializer ?? (visitPrescriptionSerializer = new System.Xml.Serialization.XmlSerializer(typeof(AppService.Core.Models.Medication.SigwriterResultsDto), overrides));
            }

            // The bytes are encoded as ASCII, so the XML must match what
            // SerializeVisitPrescriptionDto produced, with the same type-name overrides.
            using (MemoryStream ms = new MemoryStream(Encoding.ASCII.GetBytes(visitPrescription)))
            {
                return (AppService.Core.Models.Medication.SigwriterResultsDto)xmlSerializer.Deserialize(ms);
            }
        }

        /// <summary>
        /// Returns whether the drug is controlled and its schedule ("0" if it is not controlled)
        /// </summary>
        public (bool isControlled, string drugSchedule) IsControlledDrug(AppService.Core.Models.Medication.SigwriterResultsDto visitPrescriptionDto, RxMedication selectedMedication, RxPatient rxPatient, Patient patient)
        {
            string retVal = ScheduleEPCS(visitPrescriptionDto, selectedMedication, rxPatient, patient);

            // Any schedule string other than "0" counts as controlled, including an empty one.
            return (retVal != "0", retVal);
        }
    }
}
