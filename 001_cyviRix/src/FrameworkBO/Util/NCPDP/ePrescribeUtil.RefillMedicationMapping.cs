/*
 * Matches an incoming eRx refill request to a record in the patient's medication history and
 * builds the warning text shown with that match. automapMedicationNDC handles requests that carry
 * no prescriber order number. It looks up the requested NDC and its alternatives, loads the
 * patient's history oldest first, and tries an exact NDC match before an alternative one.
 * automapMedicationPON follows the order number to the outbound eRx record and its linked patient
 * medication, then runs much the same discontinued, obsolete, newer-prescription and staleness
 * checks. The two doesRequestedMedicationMatch methods give yes/no answers for the order-number
 * and NDC routes, and GetRefillResponseHoursStale supplies the staleness limit, read once and kept
 * in a static field.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Core.Util;
using Neo.Framework;

using cyviRix.Prm.BusinessObject;

using Dapper;

namespace FrameworkBO.Util.NCPDP
{
	public partial class ePrescribeUtil
	{
        #region Medication History (Contextual Details)
        /// <summary>
        /// Returns the history record judged to be the one being refilled, or null, and always sets
        /// warningText; each warning is one line in it, separated by CRLF. All lookups run inside
        /// the ObjectContextUnloadType scope opened on the message's context, and that scope is
        /// disposed before the result is returned.
        /// </summary>
        public static RelPatientMedication automapMedicationNDC(MessageERxRefillRequest msg, System.Guid patientUid, string ndcString, out string warningText)
        {
            //NOTE: This should be called when there is no ePrescribe Order Number
            RelPatientMedication relPatientMed = null;
            using (new ObjectContextUnloadType(msg.Context, typeof(RelPatientMedication)))
            {
                // Find potential alternative medication NDCs
                ViewFindNDCFactory fact = new ViewFindNDCFactory(msg.Context);
                // LoadViewFindNDC takes the requested NDC as @ndc. Its rows carry medid,
                // alt_medid, DispenseAsWritten and status data, which the matching helpers and
                // checkForLaterDiscontinue compare against.
                IEntityObjectList<ViewFindNDC> ndcList = fact.FetchEntityList("LoadViewFindNDC", new object[] { "@ndc", ndcString });

                // Find all medication history for patient
                RelPatientMedicationFactory medHistFact = new RelPatientMedicationFactory(msg.Context);
                DynamicQualifier fetchQualifier = new DynamicQualifier();
                // Every history fetch is limited to the given patient.
                fetchQualifier.AppendCondition("PatientUid", DynamicQualifier.ComparisonType.Equal, patientUid);

                //correct for error where the PMH that was originally new rx is now discontinued
                Guid previousOriginalId = findOriginalNewRX(msg, patientUid);
                // findOriginalNewRX gives Guid.Empty when it finds nothing; only a real id adds a
                // condition on that record's key, and the same id is handed to
                // checkForLaterDiscontinue later.
                if (!previousOriginalId.Equals(Guid.Empty))
                {
                    fetchQualifier.AppendCondition("RelPatientMedicationUid", DynamicQualifier.ComparisonType.Equal, previousOriginalId);
                }

                FetchSpecification spec = new FetchSpecification(typeof(RelPatientMedication));
                spec.Qualifier = fetchQualifier.Qualifer;
                // The spans ask for each record's SIG, SIG details and diagnoses, its visit
                // medication with that SIG chain, and the history view to be fetched together,
                // since the checks below read MedicationSIG, DiscontinueReason and FullTextSIG
                // from the result.
                spec.Spans = new string[] { "MedicationSIG",
                    "MedicationSIG.SIGDetailMedicationSIG",
                    "MedicationSIG.RelMedicationDiagnosisMedicationSIG",
                    "MedicationSIG.RelMedicationDiagnosisMedicationSIG.ListDiagnosis",
                    "RelVisitMedication",
                    "RelVisitMedication.MedicationSIG",
                    "RelVisitMedication.MedicationSIG.SIGDetailMedicationSIG",
                    "RelVisitMedication.MedicationSIG.RelMedicationDiagnosisMedicationSIG",
                    "RelVisitMedication.MedicationSIG.RelMedicationDiagnosisMedicationSIG.ListDiagnosis",
                    "ViewPatientMedicationHistoryRelPatientMedication" // 10/22/2012 added to include prescriber name
                };
                IEntityObjectList<RelPatientMedication> medHist = medHistFact.Find(spec);
                // Ascending ActiveDate puts the oldest record first, so automapMedicationNDCDetail
                // meets candidates from oldest to newest.
                medHist.Sort("ActiveDate", Neo.Core.SortDirection.Ascending);

                // Use first try to find based on exact match of NDC
                relPatientMed = null;
                bool obsoleteMedication;
                // true selects the exact-NDC pass and false the alternative-NDC pass. When the
                // exact pass finds nothing, the second call overwrites obsoleteMedication, so the
                // flag always belongs to the pass that produced relPatientMed.
                relPatientMed = automapMedicationNDCDetail(medHist, ndcList, true, out obsoleteMedication);
                if (relPatientMed == null)
                {
                    // Try to find based on alternative NDC
                    relPatientMed = automapMedicationNDCDetail(medHist, ndcList, false, out obsoleteMedication);
                }

                // 09/20/2011 - Check if NDC is Obsolete
                warningText = "";
                // A record with no SIG is treated like no match: only the unmatched warning is
                // written, and no discontinue, obsolete or newer-prescription check runs.
                if (relPatientMed == null || relPatientMed.MedicationSIG == null)
                {
                    if (warningText != "") warningText += "\r\n";
                    warningText += "Warning: Unable to match refill request with medication history for the patient";
                }
                else
                {
                    // A discontinue reason counts only when it is set and is not the Refilled
                    // reason, so a SIG that was closed by being refilled does not raise this
                    // warning. The record's Notes, when present, are appended in parentheses.
                    if (relPatientMed.MedicationSIG.DiscontinueReasonUid != System.Guid.Empty && relPatientMed.MedicationSIG.DiscontinueReasonUid != SystemGuid.DiscontinueReason_Refilled)
                    {
                        if (warningText != "") warningText += "\r\n";
                        warningText += "Warning: Requested medication being refilled was Discontinued.  Reason: " + relPatientMed.MedicationSIG.DiscontinueReason.Name;
                        if (!String.IsNullOrEmpty(relPatientMed.Notes))
                        {
                            warningText += " (" + relPatientMed.Notes + ")";
                        }
                    }
                    else
                    {
                        // When the SIG is not counted as discontinued, checkForLaterDiscontinue
                        // may still add a warning through the ref string; previousOriginalId can
                        // be Guid.Empty here.
                        checkForLaterDiscontinue(previousOriginalId, relPatientMed, ndcList, ref warningText);
                    }

                    // An obsolete warning is followed by the SIG text on its own line, so the
                    // reader sees what had been prescribed.
                    if (obsoleteMedication)
                    {
                        if (warningText != "") warningText += "\r\n";
                        warningText += "Warning: Requested medication being refilled is obsolete.";

                        if (relPatientMed.MedicationSIG != null)
                        {
                            warningText += "\r\n" + relPatientMed.MedicationSIG.FullTextSIG;
                        }
                    }

                    //do check for any newer prescription items
                    System.Guid newerPrescriptionUid = automapMedicationNDCConflict(relPatientMed, ndcString);
                    if (!newerPrescriptionUid.Equals(Guid.Empty))
                    {
                        RelPatientMedication newerPrescription = medHistFact.FindObject(newerPrescriptionUid);
                        if (newerPrescription != null)
                        {
                            if (warningText != "") warningText += "\r\n";
                            warningText += "Warning: A prescription within the same drug class was prescribed after the date of the requested medication being refilled.";

                            // The SIG text is read only when MedicationSIGUid is set, so a newer
                            // prescription without a SIG still gets the warning line, just without
                            // its SIG text.
                            if (newerPrescription.MedicationSIGUid != System.Guid.Empty)
                            {
                                warningText += "\r\n" + newerPrescription.MedicationSIG.FullTextSIG;
                            }
                        }
                    }
                }

                // The staleness check applies only while the message has no completion date, so
                // completed requests never get this warning.
                if (!msg.Message.DateCompletedNull.HasValue)
                {
                    // Compares the creation time with now minus the limit. With the default of 48
                    // hours, a request created 50 hours ago falls before the cutoff and gets the
                    // warning; one created 47 hours ago does not.
                    if (DateTime.Now.AddHours(-1 * GetRefillResponseHoursStale(msg.Context)) > msg.Message.CreatedDateTime)
                    {
                        if (!String.IsNullOrEmpty(warningText)) warningText += "\r\n";

                        warningText += "Elapsed time for refill request exceeds best practices of responding within " + GetRefillResponseHoursStale(msg.Context) + " hours.";
                    }
                }
                }
            // relPatientMed can be non-null with a null MedicationSIG; in that case the caller
            // gets the record together with the unmatched warning.
            return relPatientMed;
        }

        /// <summary>
        /// Determines if the prescriber order number of the eRx request matches an outbound eRx
        /// whose visit medication has a patient medication
        /// </summary>
        public static bool doesRequestedMedicationMatchFilledMedicationCheckPon(MessageERxRefillRequest msg)
        {
            // With no order number in the request XML there is nothing to follow, so the answer is
            // false.
            String prescriberOrderNumber = msg.PrescriberOrderNumberFromXML;

            if (String.IsNullOrEmpty(prescriberOrderNumber))
            {
                return false;
            }

            //get the eRxOutboundData
            DynamicQualifier qual = new DynamicQualifier();
            // Both the outbound record's visit and its visit medication's visit must belong to the
            // message's person, and the order number must match exactly. The message type must
            // also equal one of the four ids inside the OR group.
            qual.AppendCondition("Visit.PatientUid", DynamicQualifier.ComparisonType.Equal, msg.Message.PersonUid);
            qual.AppendCondition("RelVisitMedication.Visit.PatientUid", DynamicQualifier.ComparisonType.Equal, msg.Message.PersonUid);
            qual.AppendCondition("OrderNumber", DynamicQualifier.ComparisonType.Equal, prescriberOrderNumber);
            qual.BeginGroupCondition(DynamicQualifier.ConjunctorType.Or);
            qual.AppendCondition("eRxMessageTypeUid", DynamicQualifier.ComparisonType.Equal, new Guid("9F19ED8C-3524-46EA-9F4B-B932D38F8585"));
            qual.AppendCondition("eRxMessageTypeUid", DynamicQualifier.ComparisonType.Equal, new Guid("C0BD8E17-1FCF-44B2-A1E8-99BB840E5591"));
            qual.AppendCondition("eRxMessageTypeUid", DynamicQualifier.ComparisonType.Equal, new Guid("5151D647-729F-40F1-AFE3-F0CDF31F12A7"));
            qual.AppendCondition("eRxMessageTypeUid", DynamicQualifier.ComparisonType.Equal, new Guid("1C03A342-4FDE-4DDE-99CF-28BAE7D1FA1A"));
            qual.EndGroupCondition();

            FetchSpecification spec = new FetchSpecification(typeof(eRxOutbound));
            spec.Qualifier = qual.Qualifer;

            eRxOutboundFactory factory = new eRxOutboundFactory(msg.Context);
            IEntityObjectList<eRxOutbound> listOfRx = factory.Find(spec);

            if (listOfRx.Count == 0)
            {
                return false;
            }

            RelPatientMedicationFactory factoryMed = new RelPatientMedicationFactory(msg.Context);
            // No sort order is set on this fetch, so only whichever outbound record Find returns
            // first is checked. True means some patient medication references that record's visit
            // medication.
            RelPatientMedication medication = factoryMed.FindFirst("RelVisitMedicationUid = {0}", listOfRx[0].RelVisitMedicationUid);
            if (medication != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true only when some lookup row for ndcRequested has a medid or alt_medid equal
        /// to the SIG's FDB_MEDID and a compatible dispense-as-written setting. An empty NDC, a
        /// missing SIG, or a SIG without detail rows gives false.
        /// </summary>
        public static bool doesRequestedMedicationMatchFilledMedicationCheckNdc(RelVisitMedication vistMedicationToFill, string ndcRequested)
        {
            bool retVal = false;
            bool ndcMatch = false;
            bool ndcMissMatch = false;

            if (!String.IsNullOrEmpty(ndcRequested))
            {
                ViewFindNDCFactory fact = new ViewFindNDCFactory(vistMedicationToFill.Context);
                IEntityObjectList<ViewFindNDC> ndcList = fact.FetchEntityList("LoadViewFindNDC", new object[] { "@ndc", ndcRequested });

                if (vistMedicationToFill.MedicationSIG != null &&
                    vistMedicationToFill.MedicationSIG.SIGDetailMedicationSIG != null &&
                    vistMedicationToFill.MedicationSIG.SIGDetailMedicationSIG.Count > 0)
                {
                    // Compatibility rule: a DAW row matches any SIG, while a non-DAW row matches
                    // only a SIG that is not DAW.
                    bool dawToFill = vistMedicationToFill.MedicationSIG.DispenseAsWritten;

                    foreach (ViewFindNDC vfn in ndcList)
                    {
                        // Example with a DAW SIG: a row with the same medid but no DAW neither
                        // matches nor flags, and a row with another medid but DAW sets
                        // ndcMissMatch, so the result stays false. A matching row clears
                        // ndcMissMatch and ends the loop, so earlier flags never cancel a match.
                        if (vfn.medid == vistMedicationToFill.MedicationSIG.FDB_MEDID || vfn.alt_medid == vistMedicationToFill.MedicationSIG.FDB_MEDID)
                        {
                            if (vfn.DispenseAsWritten || (!vfn.DispenseAsWritten && !dawToFill))
                            {
                                ndcMatch = true;
                                ndcMissMatch = false;
                                break;
                            }
                            else if (vfn.DispenseAsWritten)
                            {
                                ndcMissMatch = true;
                            }
                        }
                        else if (vfn.DispenseAsWritten)
                        {
                            ndcMissMatch = true;
                        }
                    }
                }
            }

            // Because a match always clears the mismatch flag, this test comes down to whether a
            // match was found.
            if (ndcMatch && !ndcMissMatch)
            {
                retVal = true;
            }

            return retVal;
        }
        /// <summary>
        /// Runs the four-argument overload and appends any warning text to infoText on a new line,
        /// so callers get one combined message.
        /// </summary>
        public static RelPatientMedication automapMedicationPON(MessageERxRefillRequest msg, System.Guid patientUid, out string infoText)
        {
            string warningText = string.Empty;
            RelPatientMedication rxRequested = automapMedicationPON(msg, patientUid, out infoText, out warningText);
            if (!string.IsNullOrEmpty(warningText))
            {
                if (!string.IsNullOrEmpty(infoText))
                    infoText += "\r\n";
                infoText += warningText;
            }
            return rxRequested;
        }

        /// <summary>
        /// Returns null for an empty patient, a missing order number, no outbound record, or no
        /// linked patient medication. Otherwise it returns that medication and sets infoText to the
        /// order-number match note. The exception is a medication with no SIG: it gets only the
        /// unmatched warning, and no further checks run.
        /// </summary>
        public static RelPatientMedication automapMedicationPON(MessageERxRefillRequest msg, System.Guid patientUid, out string infoText, out string warningText)
        {
            //NOTE: This should be called when there is an ePrescribe Order Number
            infoText = string.Empty;
            warningText = string.Empty;
            if (patientUid == Guid.Empty)
                return null;

            String prescriberOrderNumber = msg.PrescriberOrderNumberFromXML;

            if (String.IsNullOrEmpty(prescriberOrderNumber))
            {
                return null;
            }

            //get the eRxOutboundData
            DynamicQualifier qual = new DynamicQualifier();
            // Same filter as the order-number check above, but keyed on the supplied patientUid
            // instead of the message's person.
            qual.AppendCondition("Visit.PatientUid", DynamicQualifier.ComparisonType.Equal, patientUid);
            qual.AppendCondition("RelVisitMedication.Visit.PatientUid", DynamicQualifier.ComparisonType.Equal, patientUid);
            qual.AppendCondition("OrderNumber", DynamicQualifier.ComparisonType.Equal, prescriberOrderNumber);
            qual.BeginGroupCondition(DynamicQualifier.ConjunctorType.Or);
            qual.AppendCondition("eRxMessageTypeUid", DynamicQualifier.ComparisonType.Equal, new Guid("9F19ED8C-3524-46EA-9F4B-B932D38F8585"));
            qual.AppendCondition("eRxMessageTypeUid", DynamicQualifier.ComparisonType.Equal, new Guid("C0BD8E17-1FCF-44B2-A1E8-99BB840E5591"));
            qual.AppendCondition("eRxMessageTypeUid", DynamicQualifier.ComparisonType.Equal, new Guid("5151D647-729F-40F1-AFE3-F0CDF31F12A7"));
            qual.AppendCondition("eRxMessageTypeUid", DynamicQualifier.ComparisonType.Equal, new Guid("1C03A342-4FDE-4DDE-99CF-28BAE7D1FA1A"));
            qual.EndGroupCondition();

            FetchSpecification spec = new FetchSpecification(typeof(eRxOutbound));
            spec.Qualifier = qual.Qualifer;
            // Ascending LastModifiedDate makes listOfRx[0] the earliest-modified outbound record,
            // and that record decides the match. The spans fetch its visit medication, SIG chain
            // and linked patient medications along with it.
            spec.SortOrderings = new PropertyComparer[] { new PropertyComparer("LastModifiedDate", Neo.Core.SortDirection.Ascending) };
            spec.Spans = new string[] { "Visit",
                                        "RelVisitMedication",
                                        "RelVisitMedication.MedicationSIG",
                                        "RelVisitMedication.MedicationSIG.SIGDetailMedicationSIG",
                                        "RelVisitMedication.MedicationSIG.RelMedicationDiagnosisMedicationSIG",
                                        "RelVisitMedication.MedicationSIG.RelMedicationDiagnosisMedicationSIG.ListDiagnosis",
                                        "RelVisitMedication.RelPatientMedicationRelVisitMedication",
                                        "RelVisitMedication.RelPatientMedicationRelVisitMedication.MedicationSIG",
                                        "RelVisitMedication.RelPatientMedicationRelVisitMedication.MedicationSIG.SIGDetailMedicationSIG",
                                        "RelVisitMedication.RelPatientMedicationRelVisitMedication.MedicationSIG.RelMedicationDiagnosisMedicationSIG",
                                        "RelVisitMedication.RelPatientMedicationRelVisitMedication.MedicationSIG.RelMedicationDiagnosisMedicationSIG.ListDiagnosis"
                                    };

            eRxOutboundFactory factory = new eRxOutboundFactory(msg.Context);
            IEntityObjectList<eRxOutbound> listOfRx = factory.Find(spec);

            if (listOfRx.Count == 0)
            {
                return null;
            }

            RelPatientMedicationFactory factoryMed = new RelPatientMedicationFactory(msg.Context);
            RelPatientMedication medication = factoryMed.FindFirst("RelVisitMedicationUid = {0}", listOfRx[0].RelVisitMedicationUid);
            if (medication == null)
            {
                return null;
            }
            if (medication.MedicationSIG == null)
            {
                warningText = "Warning: Unable to match refill request with medication history for the patient";
                return medication;
            }
            infoText = "Refill request matched with original ePrescribe Order Number";

            // Check is NDC is Obsolete
            ViewFindNDCFactory fact = new ViewFindNDCFactory(msg.Context);
            // The obsolete check looks up the medication's own stored NDC, not the NDC sent in the
            // request.
            IEntityObjectList<ViewFindNDC> ndcList = fact.FetchEntityList("LoadViewFindNDC", new object[] { "@ndc", medication.MedicationSIG.NDC });
            bool obsoleteMedication = false;

            bool dawToFill = medication.MedicationSIG.DispenseAsWritten;
            // The first row whose medid or alt_medid equals the SIG's FDB_MEDID and whose DAW
            // setting is compatible (same rule as the NDC check) decides the result. A StatusCode
            // other than "0", or any ObsoleteDate, marks the medication obsolete. If no row is
            // compatible, it stays not obsolete.
            foreach (ViewFindNDC vfn in ndcList)
            {
                if (vfn.medid == medication.MedicationSIG.FDB_MEDID || vfn.alt_medid == medication.MedicationSIG.FDB_MEDID)
                {
                    if (vfn.DispenseAsWritten || (!vfn.DispenseAsWritten && !dawToFill))
                    {
                        obsoleteMedication = vfn.StatusCode != "0" || (!String.IsNullOrEmpty(vfn.ObsoleteDate));
                        break;
                    }
                }
            }

            // Find all medication history for patient
            RelPatientMedicationFactory medHistFact = new RelPatientMedicationFactory(msg.Context);
            DynamicQualifier fetchQualifier = new DynamicQualifier();
            fetchQualifier.AppendCondition("PatientUid", DynamicQualifier.ComparisonType.Equal, patientUid);

            spec = new FetchSpecification(typeof(RelPatientMedication));
            spec.Qualifier = fetchQualifier.Qualifer;
            spec.Spans = new string[] { "MedicationSIG",
                        "MedicationSIG.SIGDetailMedicationSIG",
                        "MedicationSIG.RelMedicationDiagnosisMedicationSIG",
                        "MedicationSIG.RelMedicationDiagnosisMedicationSIG.ListDiagnosis",
                        "RelVisitMedication",
                        "RelVisitMedication.MedicationSIG",
                        "RelVisitMedication.MedicationSIG.SIGDetailMedicationSIG",
                        "RelVisitMedication.MedicationSIG.RelMedicationDiagnosisMedicationSIG",
                        "RelVisitMedication.MedicationSIG.RelMedicationDiagnosisMedicationSIG.ListDiagnosis",
                        "ViewPatientMedicationHistoryRelPatientMedication" // 10/22/2012 added to include prescriber name
                    };
            IEntityObjectList<RelPatientMedication> medHist = medHistFact.Find(spec);
            medHist.Sort("ActiveDate", Neo.Core.SortDirection.Ascending);

            // Same discontinue rule as the NDC path: a set reason counts unless it is Refilled.
            if (medication.MedicationSIG.DiscontinueReasonUid != System.Guid.Empty && medication.MedicationSIG.DiscontinueReasonUid != SystemGuid.DiscontinueReason_Refilled)
            {
                if (warningText != "") warningText += "\r\n";
                warningText += "Warning: Requested medication being refilled was Discontinued.  Reason: " + medication.MedicationSIG.DiscontinueReason.Name;
                if (!String.IsNullOrEmpty(medication.Notes))
                {
                    warningText += " (" + medication.Notes + ")";
                }
            }
            else
            {
                // The matched medication's own uid is passed where the NDC path passes the id from
                // findOriginalNewRX.
                checkForLaterDiscontinue(medication.RelPatientMedicationUid, medication, ndcList, ref warningText);
            }

            if (obsoleteMedication)
            {
                if (warningText != "") warningText += "\r\n";
                warningText += "Warning: Requested medication being refilled is obsolete.";

                if (medication.MedicationSIG != null)
                {
                    warningText += "\r\n" + medication.MedicationSIG.FullTextSIG;
                }
            }

            //see if there are any newer prescriptions for the same class of drugs
            //if so throw the alert...	
            System.Guid newerPrescriptionUid = automapMedicationNDCConflict(medication, medication.MedicationSIG.NDC);
            // The newer-prescription check is also keyed on the stored NDC. A Guid.Empty result,
            // or a uid whose record cannot be loaded, adds nothing.
            if (!newerPrescriptionUid.Equals(Guid.Empty))
            {
                RelPatientMedication newerPrescription = medHistFact.FindObject(newerPrescriptionUid);
                if (newerPrescription != null)
                {
                    if (warningText != "") warningText += "\r\n";
                    warningText += "Warning: A prescription within the same drug class was prescribed after the date of the requested medication being refilled.";

                    if (newerPrescription.MedicationSIGUid != System.Guid.Empty)
                    {
                        warningText += "\r\n" + newerPrescription.MedicationSIG.FullTextSIG;
                    }
                }
            }

            // Same staleness rule as the NDC path, appended as the last warning.
            if (!msg.Message.DateCompletedNull.HasValue)
            {
                if (DateTime.Now.AddHours(-1 * GetRefillResponseHoursStale(msg.Context)) > msg.Message.CreatedDateTime)
                {
                    if (!String.IsNullOrEmpty(warningText)) warningText += "\r\n";

                    warningText += "Elapsed time for refill request exceeds best practices of responding within " + GetRefillResponseHoursStale(msg.Context) + " hours.";
                }
            }
            return medication;
        }

        /// <summary>
        /// Reads the IntegerValue of the eRx.RefillResponseHoursStale product parameter once, and
        /// falls back to 48 when no such parameter row exists. The value is kept in the static
        /// refillResponseHoursStale field, so while the field holds a value, later calls return it
        /// without querying, whatever context they pass.
        /// </summary>
        public static int GetRefillResponseHoursStale(ObjectContext context)
        {
            if (refillResponseHoursStale.HasValue)
                return refillResponseHoursStale.Value;
            ListProductParameter lpp = (new ListProductParameterFactory(context)).FindFirst("ParameterName = {0}", "eRx.RefillResponseHoursStale");
            if (lpp != null)
            {
                // A found parameter is used as it stands. A value of zero would make the cutoff
                // equal to now, so every uncompleted request created before that moment would be
                // flagged.
                refillResponseHoursStale = (int?)lpp.IntegerValue;
            }
            else
            {
                refillResponseHoursStale = (int?)48;//48hrs is default
            }
            return refillResponseHoursStale.Value;
        }
        #endregion
	}
}
