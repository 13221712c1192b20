/*
 * Holds e-prescribing checks and lookups that share a Neo ObjectContext and the SystemGuid
 * constants. These include the duplicate-script and EPCS tests, sig field length limits, height
 * and weight extraction, defaults for quantity unit of measure and workflow status, and a
 * birth-date warning for incoming pharmacy messages. The provider code matches an incoming
 * prescriber to a local provider by SPI, then NPI, then DEA, taking a claim-format value only when
 * it names a single provider. A failed outbound transmission can be reset to Queued so it is sent
 * again. Every method returns an empty value (empty list, Guid.Empty, null tuple or false) rather
 * than throwing when input is missing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Web;
using FrameworkBO.Util.Observation;
using cyviRix.Framework.NeoWrapper;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.NCPDP
{
    public partial class PrescribeService : IPrescribeService
    {
        /// <summary>
        /// Returns at most one warning, and only if the same medication (by FDB MEDID) is already
        /// on a visit for the patient with a start date within three days of now. A missing
        /// patient, item or MEDID gives an empty list.
        /// </summary>
        public List<string> ValidateDuplicateScript(ObjectContext oc, MessageRxRefillData.RxRefillItem rxRefillItem, Guid patientUid)
        {
            var warning = new List<string>();
            if (patientUid == Guid.Empty) { return warning; }
            if (rxRefillItem == null) { return warning; }
            // A missing MEDID on the refill item becomes 0, which sends the lookup to the patient
            // medication the item points at.
            int medid = rxRefillItem.medid.HasValue ? rxRefillItem.medid.Value : 0;

            if (medid == 0)
            {
                // Fallback source for the MEDID: the medication the refill would change. It is
                // used only when that medication has a SIG attached.
                RelPatientMedication relMedToBeChanged = (new RelPatientMedicationFactory(oc)).FindObject(rxRefillItem.RelPatientMedicationUid);
                if (relMedToBeChanged != null && relMedToBeChanged.MedicationSIGUid != Guid.Empty)
                {
                    medid = relMedToBeChanged.MedicationSIG.FDB_MEDID;
                }
            }
            // Without a MEDID there is nothing to compare, so no warning is produced.
            if (medid == 0)
            {
                return warning;
            }

            // Requiring a non-empty RelVisitMedicationUid limits matches to medications tied to a
            // visit. The window is inclusive on both sides: if now is day 10 at noon, start dates
            // from day 7 noon to day 13 noon match.
            IEntityObjectList<RelPatientMedication> existingMeds = (new RelPatientMedicationFactory(oc)).Find(
                "PatientUid = {0} AND RelVisitMedicationUid != {1} AND MedicationSIG.FDB_MEDID = {2} AND MedicationSIG.OverallStartDate >= {3} AND MedicationSIG.OverallStartDate <= {4}"
                ,
                patientUid,
                Guid.Empty,
                medid,
                DateTime.Now.AddDays(-3),
                DateTime.Now.AddDays(3)
                );
            // The first qualifying match adds the message and stops the loop, so the list never
            // holds more than one entry.
            foreach (RelPatientMedication existingMed in existingMeds)
            {
                // Medications discontinued as deleted or replaced by an Rx change do not count as
                // duplicates.
                if (existingMed.MedicationSIG.DiscontinueReasonUid == SystemGuid.DiscontinueReason_Deleted) { continue; }
                if (existingMed.MedicationSIG.DiscontinueReasonUid == SystemGuid.DiscontinueReason_RxChange) { continue; }
                // Short courses are ignored only when a duration is recorded. A duration of 2 is
                // skipped, while 3, or no duration at all, still raises the warning.
                if (existingMed.MedicationSIG.DetailDurationNull.HasValue && existingMed.MedicationSIG.DetailDuration < 3) { continue; }
                warning.Add("Medication was prescribed for patient within last 3 days");
                break;
            }

            return warning;
        }

        /// <summary>
        /// True means replacing this prescription is disallowed under EPCS rules. A denied refill
        /// or a missing medication is never disallowed.
        /// </summary>
        public bool IsIllegalEPCSReplace(int? acceptRefillRequest, RelVisitMedication rvm)
        {
            if (acceptRefillRequest == (int)MessageRxRefillData.AcceptRefillRequest.Deny) { return false; }
            if (rvm == null) { return false; }
            // Federal DEA class "0" together with no controlled-schedule tag marks a
            // non-controlled drug, which is exempt. Either signal alone keeps the drug in scope.
            if (rvm.MedicationSIG.FederalDEAClassCode == "0" && string.IsNullOrEmpty(rvm.MedicationSIG.ControlledScheduleTag)) { return false; }
            // For controlled drugs the result depends only on the pharmacy test, which returns
            // false for any pharmacy here.
            return IsPharmacyPreviousVersion(rvm.MedicationSIG.Pharmacy);
        }

        /// <summary>
        /// Returns false for every pharmacy, including null. Both the EPCS check and the
        /// 35-character sig address limit branch on this result.
        /// </summary>
        public bool IsPharmacyPreviousVersion(ListPharmacy pharmacy)
        {
            return false;
        }

        public int SigDirectionsMax(ListPharmacy pharmacy)
        {
            //No limit for now for all pharmacies
            return 1000;
        }

        /// <summary>
        /// A null pharmacyUid passes a null pharmacy through; an unknown uid does the same, since
        /// FindObject yields no object.
        /// </summary>
        public int SigDirectionsMax(ObjectContext context, Guid? pharmacyUid)
        {
            var pharmacy = pharmacyUid == null ? null : (new ListPharmacyFactory(context)).FindObject(pharmacyUid.Value);
            return SigDirectionsMax(pharmacy);
        }

        /// <summary>
        /// Maximum length of the sig address field: 40 normally, and 35 only for a controlled
        /// substance at a pharmacy that passes the previous-version test.
        /// </summary>
        public int SigAddressMax(ListPharmacy pharmacy, bool isControlledSubstance)
        {
            if (!isControlledSubstance) { return 40; }
            if (IsPharmacyPreviousVersion(pharmacy)) { return 35; }
            return 40;
        }

        /// <summary>
        /// Resolves the pharmacy and defers to the overload above, so both overloads apply the same
        /// limits.
        /// </summary>
        public int SigAddressMax(ObjectContext context, Guid? pharmacyUid, bool isControlledSubstance)
        {
            var pharmacy = pharmacyUid == null ? null : (new ListPharmacyFactory(context)).FindObject(pharmacyUid.Value);
            return SigAddressMax(pharmacy, isControlledSubstance);
        }

        /// <summary>
        /// Collects the patient's metric height and weight readings for the visit as DTOs, with the
        /// date, a display name, a Surescripts-trimmed metric value and an English-unit string.
        /// </summary>
        public List<PrescribeServiceObservationValueDto> GetPrescribeServiceObservationValues(ObjectContext context, Guid patientUid, Guid visitUid)
        {
            List<PrescribeServiceObservationValueDto> observationValues = new List<PrescribeServiceObservationValueDto>();

            using (ObjectContext oc = Framework.NeoWrapper.ObjectContextFactory.CreateChildContext(context, "GetPrescribeObservationValues"))
            {
                // Rows come from the named fetch LoadPrescribeObservationValues, filtered by the
                // patient and visit parameters.
                IEntityObjectList<ObservationValue> observationValueList =
                    new ObservationValueFactory(context).FetchEntityList("LoadPrescribeObservationValues", new object[] { "@PatientUid", patientUid, "@VisitUid", visitUid });

                foreach (var observationValue in observationValueList)
                {
                    //Limiting only height and weight records for now
                    if (observationValue.ObservationItemUid != SystemGuid.Vital_MetricHeight && observationValue.ObservationItemUid != SystemGuid.Vital_MetricWeight)
                    {
                        continue;
                    }

                    // A reading without an extract date on its order cannot produce the yyyy-MM-dd
                    // PerformDate, so it is dropped.
                    if (!observationValue.ObservationOrder.ExtractDate.HasValue)
                    {
                        continue;
                    }

                    // A reading without a metric value is dropped, because both the metric and
                    // English values are derived from MetricValue1.
                    if (observationValue.MetricValue1Null == null)
                    {
                        continue;
                    }

                    // Only height and weight reach this point, so Name and EnglishValue1 are
                    // always filled. The null branches in those conditionals are never taken.
                    observationValues.Add(
                        new PrescribeServiceObservationValueDto
                        {
                            ObservationValueUid = observationValue.ObservationValueUid,
                            ObservationItemUid = observationValue.ObservationItemUid,
                            PerformDate = observationValue.ObservationOrder.ExtractDate.Value.ToString("yyyy-MM-dd"),
                            Name = observationValue.ObservationItemUid == SystemGuid.Vital_MetricHeight ? "Height" : (observationValue.ObservationItemUid == SystemGuid.Vital_MetricWeight ? "Weight" : null),
                            MetricValue1 = SIGDetail.SurescriptsNumericTrim(observationValue.MetricValue1.ToString()),
                            EnglishValue1 = observationValue.ObservationItemUid == SystemGuid.Vital_MetricHeight ? 
                                ObservationFormatter.GetCentimeter(false, false, (double)observationValue.MetricValue1) :
                                (observationValue.ObservationItemUid == SystemGuid.Vital_MetricWeight ? ObservationFormatter.GetWeight(false, false, (double)observationValue.MetricValue1, true) : null)
                        });
                }
            }

            return observationValues;
        }

        /// <summary>
        /// Decides whether the default quantity unit of measure should be picked automatically.
        /// With no default it never is. When the sig unit and the default are both among pen
        /// needle, milliliter and gram (for example sig milliliter and default gram), it is not
        /// picked.
        /// </summary>
        public bool AutoSelectDefaultQUOM(ObjectContext oc, Guid SigQuomUid, Guid DefaultQuomUid)
        {
            if (DefaultQuomUid == Guid.Empty) { return false; }
            if (SigQuomUid == SystemGuid.SIGQtyUOM_PenNeedle || SigQuomUid == SystemGuid.SIGQtyUOM_Milliliter || SigQuomUid == SystemGuid.SIGQtyUOM_Gram)
            {
                if (DefaultQuomUid == SystemGuid.SIGQtyUOM_PenNeedle || DefaultQuomUid == SystemGuid.SIGQtyUOM_Milliliter || DefaultQuomUid == SystemGuid.SIGQtyUOM_Gram)
                {
                    return false;
                }
            }
            // Otherwise the product parameter decides. A missing parameter counts as enabled, so
            // auto-select is the default behaviour.
            ListProductParameter productParameter = new ListProductParameterFactory(oc).FindObject(SystemGuid.ProductParameter_AutoSelectDefaultQUOM);
            return ((productParameter == null) || productParameter.BoolValue);
        }

        /// <summary>
        /// An empty unit can always be unselected. A set unit can be unselected only when it exists
        /// and carries an NCIt code.
        /// </summary>
        public bool AllowUnselectDefaultQUOM(ObjectContext oc, Guid SigQuomUid)
        {
            if (SigQuomUid == Guid.Empty) { return true; }
            ListSIGQuantityUnitOfMeasure quom = new ListSIGQuantityUnitOfMeasureFactory(oc).FindObject(SigQuomUid);
            if (quom == null) { return false; }
            if (quom.NCItCode == null) { return false; }
            return true;
        }

        /// <summary>
        /// Chooses an initial workflow status in a fixed order: an existing status is kept, and a
        /// medication with no SIG or no NDC gets none. After that ePA is checked before Formulary,
        /// so a medication that qualifies for both gets ePA.
        /// </summary>
        public Guid GetDefaultRxWorkflowStatusUid(RelVisitMedication rvm)
        {
            if (rvm.RxWorkflowStatusUid != Guid.Empty) { return rvm.RxWorkflowStatusUid; }
            if (rvm.MedicationSIGUid == Guid.Empty) { return Guid.Empty; }
            if (string.IsNullOrEmpty(rvm.MedicationSIG.NDC)) { return Guid.Empty; }
            // ePA applies only when an ePA status is set and the SIG's provider directory entry
            // has ePA enabled.
            if (rvm.ePAStatus != RelVisitMedication.ePAStatuss.None)
            {
                if (rvm.MedicationSIG.ProviderDirectory != null && rvm.MedicationSIG.ProviderDirectory.IsEPAEnabled)
                {
                    return SystemGuid.RxWorkflowStatus_ePA;
                }
            }
            // Formulary applies with active eligibility and a chosen pharmacy, and only while no
            // RFS or PMBC message ID is recorded on the formulary XML.
            if (rvm.MedicationSIG.PatienteRxEligibilityUid != Guid.Empty && !rvm.MedicationSIG.PatienteRxEligibility.Inactive)
            {
                if (rvm.MedicationSIG.PharmacyUid != Guid.Empty)
                {
                    if (rvm.FormularyXML.RFSMessageID == null && rvm.FormularyXML.PMBCMessageID == null)
                    {
                        return SystemGuid.RxWorkflowStatus_Formulary;
                    }
                }
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Loads the status entity for the uid chosen above through the medication's own context,
        /// and returns null when no default applies.
        /// </summary>
        public ListRxWorkflowStatus GetDefaultRxWorkflowStatus(RelVisitMedication rvm)
        {
            var rxWorkflowStatusUid = GetDefaultRxWorkflowStatusUid(rvm);
            if (rxWorkflowStatusUid != Guid.Empty)
            {
                return new ListRxWorkflowStatusFactory(rvm.Context).FindObject(rxWorkflowStatusUid);
            }
            return null;
        }

        /// <summary>
        /// True only when the visit has at least one usable height reading and at least one usable
        /// weight reading. Either one alone gives false.
        /// </summary>
        private bool HasPrescribeServiceObservationValues(ObjectContext context, Guid patientUid, Guid visitUid)
        {
            List<PrescribeServiceObservationValueDto> data = GetPrescribeServiceObservationValues(context, patientUid, visitUid);

            return data.Exists(x => x.Name == "Height") && data.Exists(x => x.Name == "Weight");
        }

        /// <summary>
        /// A patient counts as Medicaid when the primary insurance for the person's main account
        /// has ANSI account type "MC". With no primary insurance the null-conditional comparison
        /// yields false.
        /// </summary>
        private bool IsMedicaidPatient(Patient patient)
        {
            if (patient == null)
            {
                return false;
            }

            ViewPrimaryInsurance vpi = patient.GetPrimaryInsurance(patient.Person.MainAccount.AccountUid);

            return vpi?.AccountTypeANSICode == "MC";
        }

        /// <summary>
        /// Pediatric means under 18 years. An unknown birthdate gives false instead of treating the
        /// age as zero.
        /// </summary>
        private bool IsPediatricPatient(Patient patient)
        {
            if (patient == null)
            {
                return false;
            }

            if (!patient.Person.Birthdate.HasValue)
            {
                return false;
            }

            return patient.Person.AgeInYears < 18;
        }

        /// <summary>
        /// Null-guarding wrapper over SIGDetail.HasFreeFormTextInSig.
        /// </summary>
        public bool HasFreeFormTextInSig(SIGDetail sd)
        {
            if (sd == null) { return false; }
            return sd.HasFreeFormTextInSig();
        }

        /// <summary>
        /// Compares the birth date in an incoming pharmacy message with the person the user
        /// selected. The result holds the warning text, "birthdate first last" for the selected
        /// person, and the same for the person in the message. All three are null when there is no
        /// mismatch or nothing to compare.
        /// </summary>
        public Tuple<String, String, String> PatientChangeWarning(Message message, Guid selectedGuid)
        {
            if (message == null) { return new Tuple<string, string, string>(null, null, null); }
            if (selectedGuid == Guid.Empty) { return new Tuple<string, string, string>(null, null, null); }
            // Refill requests are checked only when the first refill item came from a pharmacy.
            // Only the first item is ever examined.
            if (message.MessageTypeUid == SystemGuid.RxRefillRequestMessageType)
            {
                Person selectedPerson =
                    new PersonFactory(message.Context).FindObject(selectedGuid);
                Message_Rx_Refill_Request messageRx = message as Message_Rx_Refill_Request;
                if (selectedPerson != null && messageRx != null &&
                    messageRx.MessageDataXML.RxRefillItems.Count > 0 &&
                    messageRx.MessageDataXML.RxRefillItems[0].RefillRequestSource == MessageRxRefillData.RequestSource.Pharmacy)
                {
                    NeoDate? birthDate = messageRx
                        .MessageDataXML
                        .RxRefillItems[0]
                        .RxMessageFromRxRefillRequest
                        ?.Body
                        ?.Patient
                        ?.DateOfBirth;

                    // A birth date missing from the message produces no warning. Only a present
                    // but different date triggers one.
                    if (birthDate != null && birthDate != selectedPerson.Birthdate)
                    {
                        return new Tuple<String, String, String>("Patient Birth Date does not match Pharmacy",
                            $"{selectedPerson.Birthdate} {selectedPerson.FirstName} {selectedPerson.LastName}",
                            $"{birthDate} {messageRx.MessageDataXML.RxRefillItems[0].RxMessageFromRxRefillRequest?.Body?.Patient?.Person?.Name?.FirstName} {messageRx.MessageDataXML.RxRefillItems[0].RxMessageFromRxRefillRequest?.Body?.Patient?.Person?.Name?.LastName}");
                    }
                }
            }

            // Rx change requests use the same test on the first change item of the embedded change
            // request.
            if (message.MessageTypeUid == SystemGuid.eRxMessageType_rx_change_request)
            {
                Person selectedPerson =
                    new PersonFactory(message.Context).FindObject(selectedGuid);
                Message_Electronic_Rx_Change_Request messageRx = message as Message_Electronic_Rx_Change_Request;
                if (selectedPerson != null && messageRx != null &&
                    messageRx.MessageDataXML.ChangeRxItems.Count > 0)
                {
                    NeoDate? birthDate = messageRx
                        .MessageDataXML
                        .ChangeRxItems[0]
                        .RxMessageFromChangeRxRequest
                        ?.Body
                        ?.Patient
                        ?.DateOfBirth;

                    if (birthDate != null && birthDate != selectedPerson.Birthdate)
                    {
                        return new Tuple<String, String, String>("Patient Birth Date does not match Pharmacy",
                            $"{selectedPerson.Birthdate} {selectedPerson.FirstName} {selectedPerson.LastName}",
                            $"{birthDate} {messageRx.MessageDataXML.ChangeRxItems[0].RxMessageFromChangeRxRequest?.Body?.Patient?.Person?.Name?.FirstName} {messageRx.MessageDataXML.ChangeRxItems[0].RxMessageFromChangeRxRequest?.Body?.Patient?.Person?.Name?.LastName}");
                    }
                }
            }

            // Prior-authorization messages carry change items of the same shape, so the same
            // comparison applies. The three blocks run in order, and the first mismatch is the one
            // returned.
            if (message.MessageTypeUid == SystemGuid.ChangeRxPriorAuthorizationMessageType)
            {
                Person selectedPerson =
                    new PersonFactory(message.Context).FindObject(selectedGuid);
                Message_Electronic_Prior_Authorization_Info_Request messageRx = message as Message_Electronic_Prior_Authorization_Info_Request;
                if (selectedPerson != null && messageRx != null &&
                    messageRx.MessageDataXML.ChangeRxItems.Count > 0)
                {
                    NeoDate? birthDate = messageRx
                        .MessageDataXML
                        .ChangeRxItems[0]
                        .RxMessageFromChangeRxRequest
                        ?.Body
                        ?.Patient
                        ?.DateOfBirth;

                    if (birthDate != null && birthDate != selectedPerson.Birthdate)
                    {
                        return new Tuple<String, String, String>("Patient Birth Date does not match Pharmacy",
                            $"{selectedPerson.Birthdate} {selectedPerson.FirstName} {selectedPerson.LastName}",
                            $"{birthDate} {messageRx.MessageDataXML.ChangeRxItems[0].RxMessageFromChangeRxRequest?.Body?.Patient?.Person?.Name?.FirstName} {messageRx.MessageDataXML.ChangeRxItems[0].RxMessageFromChangeRxRequest?.Body?.Patient?.Person?.Name?.LastName}");
                    }
                }
            }

            return new Tuple<String, String, String>(null, null, null);
        }

        /// <summary>
        /// Resolves an incoming prescriber to a local provider uid, trying SPI, then NPI, then DEA.
        /// For each identifier, a single active provider directory row wins. Otherwise claim-format
        /// values of that identifier type are used, but only if every row names the same provider.
        /// Guid.Empty means no identifier matched one provider.
        /// </summary>
        public Guid MatchRxProvider(ObjectContext oc, RxProvider rxProvider)
        {
            if (rxProvider == null) { return Guid.Empty; }

            string spi = rxProvider.GetIdentification(RxIdentification.RxIdentificationType.SP);

            if (!string.IsNullOrEmpty(spi))
            {
                IEntityObjectList<ProviderDirectory> pds = new ProviderDirectoryFactory(oc).Find(
                    "ProviderUid != {0} AND SPI = {1} AND Inactive = 0 AND Provider.Inactive = 0",
                    Guid.Empty,
                    spi
                );
                // Zero or several active directory rows are ambiguous, so the claim-format
                // fallback is tried instead.
                if (pds != null && pds.Count == 1)
                {
                    return pds[0].ProviderUid;
                }
                else
                {
                    IEntityObjectList<ClaimFormatValue> cfvs = new ClaimFormatValueFactory(oc).Find(
                    "ProviderUid != {0} AND ClaimFormatValueTypeUid = {1} AND Value = {2} AND Provider.Inactive = 0",
                    Guid.Empty,
                    SystemGuid.SPIClaimFormatValueTypeUid,
                    spi
                    );
                    // Every row is compared with the first. Rows for providers A, A, A return A,
                    // while A, B falls through to the NPI step.
                    if (cfvs.Count > 0)
                    {
                        bool atLeast2Diff = false;
                        foreach (ClaimFormatValue cfv in cfvs)
                        {
                            if (cfv.ProviderUid != cfvs[0].ProviderUid)
                            {
                                atLeast2Diff = true;
                            }
                        }
                        if (!atLeast2Diff)
                        {
                            return cfvs[0].ProviderUid;
                        }
                    }
                }
            }

            // The HPI identification type carries the NPI. It is tried only when SPI gave no
            // unique provider.
            string npi = rxProvider.GetIdentification(RxIdentification.RxIdentificationType.HPI);

            if (!string.IsNullOrEmpty(npi))
            {
                IEntityObjectList<ProviderDirectory> pds = new ProviderDirectoryFactory(oc).Find(
                    "ProviderUid != {0} AND NPI = {1} AND Inactive = 0 AND Provider.Inactive = 0",
                    Guid.Empty,
                    npi
                );
                // The same single-row rule as for SPI, applied to the NPI column.
                if (pds != null && pds.Count == 1)
                {
                    return pds[0].ProviderUid;
                }
                else
                {
                    IEntityObjectList<ClaimFormatValue> cfvs = new ClaimFormatValueFactory(oc).Find(
                    "ProviderUid != {0} AND ClaimFormatValueTypeUid = {1} AND Value = {2} AND Provider.Inactive = 0",
                    Guid.Empty,
                    SystemGuid.NPIClaimFormatValueTypeUid,
                    npi
                    );
                    // All rows must name one provider. Otherwise the lookup moves on to the DEA
                    // number.
                    if (cfvs.Count > 0)
                    {
                        bool atLeast2Diff = false;
                        foreach (ClaimFormatValue cfv in cfvs)
                        {
                            if (cfv.ProviderUid != cfvs[0].ProviderUid)
                            {
                                atLeast2Diff = true;
                            }
                        }
                        if (!atLeast2Diff)
                        {
                            return cfvs[0].ProviderUid;
                        }
                    }
                }
            }

            // DEA is the last identifier tried. Failing it leaves the method returning Guid.Empty.
            string dea = rxProvider.GetIdentification(RxIdentification.RxIdentificationType.DEA);

            if (!string.IsNullOrEmpty(dea))
            {
                IEntityObjectList<ProviderDirectory> pds = new ProviderDirectoryFactory(oc).Find(
                    "ProviderUid != {0} AND DEANumber = {1} AND Inactive = 0 AND Provider.Inactive = 0",
                    Guid.Empty,
                    dea
                );
                // A single active directory row with this DEA number decides the match. Otherwise
                // claim-format values with the DEA type are checked.
                if (pds != null && pds.Count == 1)
                {
                    return pds[0].ProviderUid;
                }
                else
                {
                    IEntityObjectList<ClaimFormatValue> cfvs = new ClaimFormatValueFactory(oc).Find(
                    "ProviderUid != {0} AND ClaimFormatValueTypeUid = {1} AND Value = {2} AND Provider.Inactive = 0",
                    Guid.Empty,
                    SystemGuid.DEAClaimFormatValueTypeUid,
                    dea
                    );
                    // The same one-provider test as above. Any disagreement between rows ends the
                    // search with no match.
                    if (cfvs.Count > 0)
                    {
                        bool atLeast2Diff = false;
                        foreach (ClaimFormatValue cfv in cfvs)
                        {
                            if (cfv.ProviderUid != cfvs[0].ProviderUid)
                            {
                                atLeast2Diff = true;
                            }
                        }
                        if (!atLeast2Diff)
                        {
                            return cfvs[0].ProviderUid;
                        }
                    }
                }
            }

            return Guid.Empty;
        }

        /// <summary>
        /// Returns the provider of the first directory row with this SPI. Unlike MatchRxProvider,
        /// the query has no Inactive filters and does not require a unique row.
        /// </summary>
        public Guid GetProviderUidFromSPI(ObjectContext objectContext, string SPI)
        {
            if (objectContext == null)
            {
                return Guid.Empty;
            }

            if (string.IsNullOrEmpty(SPI))
            {
                return Guid.Empty;
            }

            ProviderDirectory pd = new ProviderDirectoryFactory(objectContext).FindFirst(
                "SPI = {0}",
                SPI
            );

            if (pd != null)
            {
                return pd.ProviderUid;
            }

            return Guid.Empty;
        }

        /// <summary>
        /// Finds the service site through the SPI claim-format value for the provider resolved
        /// above. Exactly one such row is required; zero or several give Guid.Empty.
        /// </summary>
        public Guid GetServiceSiteUidFromSPI(ObjectContext objectContext, string SPI)
        {
            Guid providerUid = GetProviderUidFromSPI(objectContext, SPI);

            if (providerUid == Guid.Empty)
            {
                return Guid.Empty;
            }

            IEntityObjectList<ClaimFormatValue> cfvs = new ClaimFormatValueFactory(objectContext).Find(
                "ClaimFormatValueTypeUid = {0} and ProviderUid = {1} and Value = {2}",
                SystemGuid.SPIClaimFormatValueTypeUid,
                providerUid,
                SPI
            );

            if (cfvs.Count == 1)
            {
                return cfvs[0].ServiceSiteUid;
            }

            return Guid.Empty;
        }

        /// <summary>
        /// Puts a failed outbound transmission back on the queue with a zeroed attempt count and
        /// cleared error and attempt timestamps. Both the enqueue time and the next send time are
        /// set to now, so the message is due at once.
        /// </summary>
        public void TransmissionErrorRetry(TransmissionOutbound ob, MessageElectronicTransmissionErrorData messageRx)
        {
            if (ob == null)
            {
                return;
            }
            ob.Status = TransmissionOutbound.Statuss.Queued;
            ob.NumberOfTransmissionAttempts = 0;
            // The stored raw message is cleared only when CanResetTransmissionOutboundXML allows
            // it. Otherwise the same payload is sent again.
            if (CanResetTransmissionOutboundXML(ob, messageRx))
            {
                ob.SetProperty("RawMessage", null);
            }
            ob.SetProperty("LastError", null);
            ob.EnqueuedTimestamp = DateTime.UtcNow;
            ob.NextSendAttempt = DateTime.UtcNow;
            // Clearing the last attempt and success timestamps makes the row look like a new,
            // unsent transmission.
            ob.SetProperty("LastTransmissionAttempt", null);
            ob.NumberOfTransmissionAttempts = 0;
            ob.SetProperty("SuccessfulTransmissionTimestamp", null);
        }
    }
}
