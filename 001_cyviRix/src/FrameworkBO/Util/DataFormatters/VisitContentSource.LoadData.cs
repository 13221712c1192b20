/*
 * Loads a visit and its patient, then gathers related data one group at a time, only for the
 * groups that the requested field list calls for. UseContextObjects picks one of two ways to
 * gather each group. One way filters objects the object context already holds with fetch
 * specifications. The other runs named database loads through entity factories or stored-procedure
 * commands. Results are stored in instance fields of the partial class, such as the visit,
 * patient, medication and order lists, referrals, pronouns and time-zone offsets. LoadData is the
 * step that fills them, and it stops early with false when the visit or patient can't be found.
 */
namespace FrameworkBO.Util.DataFormatters
{
    #region Using Directives
    using AppService.Caching;
    using FrameworkBO;
    using FrameworkBO.Util;
    using cyviRix.Prm.BusinessObject;
    using Neo.Core;
    using Neo.Core.Qualifiers;
    using Neo.Database;
    using Neo.Framework;
    using System;
    using System.Data;
    using System.Linq;
    #endregion
    public partial class VisitContentSource : ContentSourceBase
    {
        #region Protected Methods

        /// <summary>
        /// Returns false when the visit or its patient can't be found, and true otherwise. When it
        /// returns false early, requestedFields and objectContext have already been set, but every
        /// later field is left as it was. Each Needs*(fields) test gates one block, so a narrow
        /// field list skips most of the loading.
        /// </summary>
        protected bool LoadData(Neo.Core.ObjectContext context, Guid visitUid, string fields)
        {
            // The requested field list is stored before any lookup, so it is kept even when the
            // method returns false.
            requestedFields = fields;

            // The first context given is kept. A later call with a different context still reads
            // from the earlier one, because this only assigns when no context is held yet.
            if (this.objectContext == null)
            {
                this.objectContext = context;
            }

            // In context-object mode the visit is read from objects the context already has, with
            // all load rules applied. Otherwise it comes from the named database load, keyed by
            // the visit id.
            if (UseContextObjects)
            {
                visit = objectContext.GetObjectFromTable<cyviRix.Prm.BusinessObject.Visit>(visitUid, Neo.Core.ObjectContext.LoadRules.All);
            }
            else
            {
                visit = objectContext.GetObject<cyviRix.Prm.BusinessObject.Visit>("LoadVisitCSVisit", new object[] { "@VisitUid", visitUid });
            }

            if (visit == null)
            {
                return false;
            }

            // ICD10Payer is only assigned when both the plan and its carrier exist; otherwise it
            // keeps its prior value.
            if (visit.GetInsurancePlan() != null && visit.GetInsurancePlan().InsuranceCarrier != null)
            {
                // True only when the carrier has an ICD10Date on or before the visit day,
                // comparing dates without times. A carrier date on the same day as the visit gives
                // true. A carrier date one day after the visit gives false, and so does a missing
                // carrier date.
                this.ICD10Payer = (visit.GetInsurancePlan().InsuranceCarrier.ICD10Date.HasValue) && (visit.GetInsurancePlan().InsuranceCarrier.ICD10Date.DateTime.Date <= visit.VisitDate.DateTime.Date);
            }

            // The patient is found through the visit's PatientUid, so it can only be loaded after
            // the visit.
            if (UseContextObjects)
            {
                patient = objectContext.GetObjectFromTable<cyviRix.Prm.BusinessObject.Patient>(visit.PatientUid, Neo.Core.ObjectContext.LoadRules.All);
            }
            else
            {
                patient = objectContext.GetObject<cyviRix.Prm.BusinessObject.Patient>("LoadPatientCSPatient", new object[] { "@PatientUid", visit.PatientUid });
            }

            if (patient == null)
            {
                return false;
            }

            // In context-object mode this block and the chief complaint, review of systems, exam
            // and diagnosis blocks below are skipped entirely. Only the database mode runs their
            // loads.
            if (NeedsSignatures(fields) && !UseContextObjects)
            {
                VisitCoSignFactory coSignFactory = new VisitCoSignFactory(objectContext);
                // Co-signers are stored for later use; the other factory loads below run without
                // keeping their returned lists here.
                this.cosigners = coSignFactory.FetchEntityList("LoadApprovalProviderSignatureForOPS", new object[] { "@VisitUid", visitUid });
            }

            if (NeedsCCHPI(fields) && !UseContextObjects)
            {
                VisitCCFactory visitCCFactory = new VisitCCFactory(objectContext);
                visitCCFactory.FetchEntityList("LoadVisitCSVisitCCHpi", new object[] { "@VisitUid", visitUid });
            }

            if (NeedsROS(fields) && !UseContextObjects)
            {
                VisitRosFactory rosFactory = new VisitRosFactory(objectContext);
                rosFactory.FetchEntityList("LoadVisitCSVisitRos", new object[] { "@VisitUid", visitUid });
            }

            if (NeedsPE(fields) && !UseContextObjects)
            {
                VisitPEFactory visitPEFactory = new VisitPEFactory(objectContext);
                visitPEFactory.FetchEntityList("LoadVisitCSVisitPE", new object[] { "@VisitUid", visitUid });
            }

            // Both branches fill patientHistoryList. The context branch keeps local PatientHistory
            // rows that match both the patient and the fixed DSM-IV history group, because the
            // group uses AND.
            if (NeedsDSMDX(fields))
            {
                if (UseContextObjects)
                {
                    FetchSpecification dsmDxFs = new FetchSpecification(typeof(PatientHistory));
                    DynamicQualifier dsmQualifier = new DynamicQualifier();
                    dsmQualifier.BeginGroupCondition(DynamicQualifier.ConjunctorType.AND);
                    dsmQualifier.AppendCondition("PatientUid", DynamicQualifier.ComparisonType.Equal, patient.PersonUid);
                    dsmQualifier.AppendCondition("HistoryGroupUid", DynamicQualifier.ComparisonType.Equal, SystemGuid.HistoryGroupDSMIV);
                    dsmQualifier.EndGroupCondition();
                    dsmDxFs.Qualifier = dsmQualifier.Qualifer;

                    // GetLocalObjects returns a general list that is cast to the typed
                    // PatientHistory list.
                    this.patientHistoryList = (IEntityObjectList<PatientHistory>)objectContext.GetLocalObjects(dsmDxFs);
                }
                else
                {
                    PatientHistoryFactory dsmFactory = new PatientHistoryFactory(objectContext);
                    // The database branch also passes the visit id and visit date, and 0 for the
                    // strike-out flag.
                    patientHistoryList = dsmFactory.FetchEntityList(
                        "LoadVisitCSPatientHistory",
                        new object[] { "@PatientUid", visit.PatientUid, "@VisitUid", visitUid, "@date", visit.VisitDate,
                            "@showStrikeOutVisitHistory", 0 });
                }
            }

            if (NeedsDX(fields) && !UseContextObjects)
            {
                VisitDiagnosisFactory visitDxFactory = new VisitDiagnosisFactory(objectContext);
                visitDxFactory.FetchEntityList("LoadVisitCSVisitDiagnosis", new object[] { "@VisitUid", visitUid });
            }

            // Ordered and performed services share one data set, so either field group loads
            // procedures and their diagnoses.
            if (NeedsSO(fields) || NeedsSP(fields))
            {
                if (UseContextObjects)
                {
                    // First the visit's procedures are found in the context, then their diagnoses
                    // are matched by procedure id.
                    var visitProcSpec = new FetchSpecification( typeof(VisitProcedure));
                    visitProcSpec.Qualifier = Neo.Core.Qualifier.Format("VisitUid={0}", visitUid);
                    var vps = (IEntityObjectList<VisitProcedure>)objectContext.GetLocalObjects(visitProcSpec);
                    // When the visit has no local procedures, no diagnosis lookup runs and vpDxes
                    // keeps its prior value.
                    if (vps != null && vps.Count > 0)
                    {
                        var vpDxFs = new FetchSpecification(typeof(VisitProcedureDiagnosis));
                        var qualifier = new DynamicQualifier();
                        // One OR condition is added per procedure. With procedures A and B, a
                        // diagnosis is kept when its VisitProcedureUid equals A or B.
                        qualifier.BeginGroupCondition(Neo.Core.Qualifiers.DynamicQualifier.ConjunctorType.OR);
                        foreach (VisitProcedure vp in vps)
                        {
                            qualifier.AppendCondition("VisitProcedureUid", Neo.Core.Qualifiers.DynamicQualifier.ComparisonType.Equal, vp.VisitProcedureUid);
                        }
                        qualifier.EndGroupCondition();
                        vpDxFs.Qualifier = qualifier.Qualifer;
                        vpDxes = (IEntityObjectList<VisitProcedureDiagnosis>)objectContext.GetLocalObjects(vpDxFs);
                        // Sorting only runs for two or more entries, since a single entry is
                        // already in order.
                        if (vpDxes != null && vpDxes.Count > 1)
                        {
                            vpDxes.Sort("DisplayOrder", SortDirection.Ascending);
                        }
                    }

                }
                else
                {
                    VisitProcedureFactory visitProceFactory = new VisitProcedureFactory(objectContext);
                    visitProceFactory.FetchEntityList("LoadVisitCSVisitProcedure", new object[] { "@VisitUid", visitUid });
                    VisitProcedureDiagnosisFactory vpDxFactory = new VisitProcedureDiagnosisFactory(objectContext);
                    // In database mode the diagnoses come straight from the visit-keyed load,
                    // without first going through procedure ids.
                    vpDxes = vpDxFactory.FetchEntityList("LoadVisitCSVisitProcedureDX", new object[] { "@VisitUid", visitUid });
                }
            }

            // Service history is built the same way in both modes, through the tracking factory's
            // Find.
            if (NeedsServicesHistory(fields))
            {
                // Rows are ordered by CPT first, then by OrderDateTime inside each CPT, both
                // ascending.
                var sortOrderings = new PropertyComparer[2];
                sortOrderings[0] = new PropertyComparer("CPT", SortDirection.Ascending);
                sortOrderings[1] = new PropertyComparer("OrderDateTime", SortDirection.Ascending);
                FetchSpecification historyFs = new FetchSpecification();
                historyFs.SortOrderings = sortOrderings;
                historyFs.Qualifier = Neo.Core.Qualifier.Format("PatientUid = {0} and OrderType = {1}", patient.PersonUid, "SO");

                var ORTrackingFactory = new ViewResultTrackingFactory(objectContext);
                serviceOrderedHistoryList = ORTrackingFactory.Find(historyFs);

                // The same specification is reused, so its sort orderings carry over. Only the
                // qualifier changes, from order type "SO" to "SP", which gives a second,
                // separately sorted list.
                historyFs.Qualifier = Neo.Core.Qualifier.Format("PatientUid = {0} and OrderType = {1}", patient.PersonUid, "SP");
                servicePerformedHistoryList = ORTrackingFactory.Find(historyFs);

            }

            // Reset before the medication blocks. In database mode it only changes when the
            // taking-meds command returns a DateTime, so otherwise it stays at DateTime.MinValue.
            activeDateNoMeds = DateTime.MinValue;
            InitializeVitalsDefaults();

            if (!UseContextObjects)
            {
                if (NeedsRX(fields))
                {
                    RelVisitMedicationFactory medFactory = new RelVisitMedicationFactory(objectContext);
                    medFactory.FetchEntityList("LoadVisitCSVisitMeds", new object[] { "@VisitUid", visitUid });
                }

                if (NeedsRXTracking(fields))
                {
                    FetchSpecification historyFs = new FetchSpecification();
                    historyFs.Qualifier = Neo.Core.Qualifier.Format("VisitUid = {0}", visitUid);

                    var visitMedsTrackingFactory = new ViewVisitMedicationFactory(objectContext);
                    rxTrackingList = visitMedsTrackingFactory.Find((historyFs));

                }

                // medsNotThisVisit holds the patient's medications that are not linked to this
                // visit, including ones with no visit link at all.
                if (NeedsActiveMedsBeforeVisit(fields))
                {
                    // Similar to LoadVisitCSPatientMeds, but with the visit still active.
                    FetchSpecification<RelPatientMedication> fs = new FetchSpecification<RelPatientMedication>(this.objectContext);
                    fs.Qualifier = Neo.Core.Qualifier.Format("PatientUid = {0}", visit.PatientUid);
                    // The spans bring in linked visit medications, SIGs and their diagnoses,
                    // problems and details with the patient medications. The filter on the next
                    // lines reads RelVisitMedication.VisitUid.
                    fs.Spans = new string[] { "RelVisitMedication", "MedicationSIG", "MedicationSIG.RelMedicationDiagnosis", "MedicationSIG.RelMedicationProblem", "MedicationSIG.SIGDetail", "RelVisitMedication.Visit", "RelVisitMedication.MedicationSIG" };
                    this.medsNotThisVisit = fs.GetObjects(false);
                    // Keeps a medication when its visit link points to another visit, or when it
                    // has no visit link.
                    this.medsNotThisVisit = this.medsNotThisVisit.Find("RelVisitMedication.VisitUid != {0} OR RelVisitMedicationUid = NULL", visit.VisitUid);
                    // The sproc only creates a result set if at least one med exists that is active prior to the specified date.
                    DbObjectContextCommand command = new DbObjectContextCommand("GetPatientTakingMedsForRPN") { CommandType = CommandType.StoredProcedure };
                    command.AddParameter("@PatientUid", visit.PatientUid);
                    command.AddParameter("@date", visit.VisitDate);
                    command.AddParameter("@showStrikeOutVisitHistory", 0);
                    // Any result that isn't a DateTime, null included, leaves activeDateNoMeds at
                    // DateTime.MinValue.
                    object obj = objectContext.ExecuteScalar(command);
                    if (obj != null && obj is DateTime)
                    {
                        this.activeDateNoMeds = (DateTime)obj;
                    }
                }

                // The medication summary also needs the discontinued-this-visit list, so either
                // condition loads it.
                if (NeedsDiscontinuedMedsInVisit(fields)|| NeedsMedicationSummary(fields))
                {
                    MedicationSIGFactory medicationSigFactory = new MedicationSIGFactory(objectContext);
                    medsDiscontinuedThisVisit = medicationSigFactory.FetchEntityList("LoadVisitCSVisitDiscontinuedMeds", new object[] { "@VisitUid", visitUid });
                }

                if (NeedsMedicationSummary(fields))
                {
                    RelPatientMedicationFactory patientMedFactory = new RelPatientMedicationFactory(objectContext);
                    currentMeds = patientMedFactory.FetchEntityList("LoadVisitCSPatientMeds", new object[] { "@PatientUid", visit.PatientUid });
                }

                if (NeedsVitals(fields))
                {
                    ObservationOrderFactory observationOrderFactory = new ObservationOrderFactory(objectContext);
                    observationOrderFactory.FetchEntityList("LoadVisitCSVisitObservations", new object[] { "@VisitUid", visitUid });
                }
            }
            else
            {
                NeedsRX(fields);
                if (NeedsRXTracking(fields))
                {
                    FetchSpecification historyFs = new FetchSpecification();
                    historyFs.Qualifier = Neo.Core.Qualifier.Format("VisitUid = {0}", visitUid);

                    var visitMedsTrackingFactory = new ViewVisitMedicationFactory(objectContext);
                    rxTrackingList = visitMedsTrackingFactory.Find((historyFs));

                }

                if (NeedsActiveMedsBeforeVisit(fields))
                {
                    // Similar to LoadVisitCSPatientMeds, but with the visit still active.
                    var spec = new FetchSpecification(typeof(RelPatientMedication));
                    spec.Qualifier = Neo.Core.Qualifier.Format("PatientUid={0}", visit.PatientUid, visit.VisitUid);

                    var meds = (IEntityObjectList<RelPatientMedication>)objectContext.GetLocalObjects(spec);
                    this.medsNotThisVisit = Neo.Core.ObjectContext.EntityMapFactory.CreateEntityList<RelPatientMedication>();
                    // A medication is added unless its visit link is present, loaded and points to
                    // this visit. An empty link id goes to the else branch and is added. So does a
                    // non-empty id whose RelVisitMedication is null.
                    foreach (RelPatientMedication med in meds)
                    {
                        if (med.RelVisitMedicationUid != Guid.Empty && med.RelVisitMedication != null)
                        {
                            if (med.RelVisitMedication.VisitUid != visit.VisitUid)
                            {
                                medsNotThisVisit.Add(med);
                            }
                        }
                        else
                        {
                            medsNotThisVisit.Add(med);
                        }
                    }
                }

                if (NeedsDiscontinuedMedsInVisit(fields) || NeedsMedicationSummary(fields))
                {
                    var spec = new FetchSpecification(typeof(MedicationSIG));
                    // Local SIGs are picked by their VisitUid, which stands in for the database
                    // load of discontinued meds for the visit.
                    spec.Qualifier = Neo.Core.Qualifier.Format("VisitUid={0}", visit.VisitUid);
                    medsDiscontinuedThisVisit = (IEntityObjectList<MedicationSIG>)objectContext.GetLocalObjects(spec);
                }

                if (NeedsMedicationSummary(fields))
                {
                    var spec = new FetchSpecification(typeof(RelPatientMedication));
                    spec.Qualifier = Neo.Core.Qualifier.Format("PatientUid={0}", visit.PatientUid);
                    this.currentMeds = (IEntityObjectList<RelPatientMedication>)objectContext.GetLocalObjects(spec);
                }

                NeedsVitals(fields);
            }

            // The plan is loaded the same way in both modes, through planService, using the visit
            // id and date.
            if (NeedsPlan(fields))
            {
                visitPlanDXs = this.planService.GetSortedVisitPlanDiagnoses(objectContext, visitUid, visit.VisitDate);

                var command = new DbObjectContextCommand("dbo.PlanNOWHasData") { CommandType = CommandType.StoredProcedure };
                command.AddParameter("@VisitUid", visitUid);
                var scalar = this.objectContext.ExecuteScalar(command);
                // The flag is only set to true here and never cleared. A null or DBNull result, or
                // any integer other than 1, leaves it as it was.
                if (scalar != null && scalar != DBNull.Value && (int)scalar == 1)
                {
                    this.visitPlanDXpopulated = true;
                }
            }

            if (NeedsResults(fields))
            {
                // Both branches take every observation order for the patient, not just those for
                // this visit. The database load gets the patient id as a string.
                if (UseContextObjects)
                {
                    FetchSpecification orderFs = new FetchSpecification(typeof(ObservationOrder));
                    orderFs.Qualifier = Neo.Core.Qualifier.Format("PatientUid={0}", visit.PatientUid);
                    orderList = objectContext.GetLocalObjects<ObservationOrder>(orderFs);
                }
                else
                {
                    ObservationOrderFactory obsFactory = new ObservationOrderFactory(objectContext);
                    orderList = obsFactory.FetchEntityList("LoadResultTrackingForOPS", new object[] { "@PatientUid", visit.PatientUid.ToString() });
                }

                if (orderList != null && orderList.Count > 1)
                {
                    // Newest orders come first.
                    orderList.Sort("OrderDateTime", SortDirection.Descending);
                }
            }

            // Associated orders are the ones whose ResultingVisitUid is this visit. They are
            // sorted newest first, like the patient-wide list above.
            if (NeedsVisitAssociatedResults(fields) || NeedsObservationResults(fields))
            {
                if (UseContextObjects)
                {
                    FetchSpecification orderFs = new FetchSpecification(typeof(ObservationOrder));
                    orderFs.Qualifier = Neo.Core.Qualifier.Format("ResultingVisitUid={0}", visit.VisitUid);
                    associatedOrderList = (IEntityObjectList<ObservationOrder>)objectContext.GetLocalObjects(orderFs);
                }
                else
                {
                    ObservationOrderFactory obsFactory = new ObservationOrderFactory(objectContext);
                    associatedOrderList = obsFactory.FetchEntityList("LoadVisitCSAssociatedOrders", new object[] { "@VisitUid", visit.VisitUid.ToString() });
                }

                if (associatedOrderList != null && associatedOrderList.Count > 1)
                {
                    associatedOrderList.Sort("OrderDateTime", SortDirection.Descending);
                }
            }

            if (NeedsAttachments(fields) && !UseContextObjects)
            {
                RelAttachmentGroupFactory reAttachmentFactory = new RelAttachmentGroupFactory(objectContext);
                reAttachmentFactory.FetchEntityList("LoadVisitCSAttachments", new object[] { "@VisitUid", visitUid });
            }

            // Only the first practice settings row is used. With no rows, practiceSettings and
            // both offsets keep their prior values.
            if (NeedsField(fields, "VisitServiceSite") && !UseContextObjects)
            {
                PracticeSettingsFactory practiceSettingsFactory = new PracticeSettingsFactory(objectContext);
                IEntityObjectList<PracticeSettings> psl = practiceSettingsFactory.FetchEntityList("LoadPracticeSettings");
                if (psl != null && psl.Count > 0)
                {
                    practiceSettings = psl[0];
                    if (practiceSettings.ObserveDaylightSavings)
                    {
                        // With daylight saving observed, the summer offset is one hour more than
                        // the standard one. For example, an InTimeZoneAdj of -5 gives -4 and -5;
                        // without daylight saving both would be -5.
                        daylightSavingsHoursOffset = practiceSettings.InTimeZoneAdj + 1;
                        normalHoursOffset = practiceSettings.InTimeZoneAdj;
                    }
                    else
                    {
                        daylightSavingsHoursOffset = practiceSettings.InTimeZoneAdj;
                        normalHoursOffset = practiceSettings.InTimeZoneAdj;
                    }
                }
            }

            // Runs for every successful load, whatever the fields. The gender name is lowercased
            // first, so "Male" and "MALE" both give "he"/"his". A missing gender, or any other
            // name, gives the neutral "the patient"/"the patient's".
            if (patient.Person.Gender != null)
            {
                string demographicGender = patient.Person.Gender.Name.ToLower();

                if (demographicGender.Equals("male"))
                {
                    subjectPronoun = "he";
                    possessive = "his";
                }

                else if (demographicGender.Equals("female"))
                {
                    subjectPronoun = "she";
                    possessive = "her";
                }

                else
                {
                    subjectPronoun = "the patient";
                    possessive = "the patient's";
                }
            }
            else
            {
                subjectPronoun = "the patient";
                possessive = "the patient's";
            }

            NeedsProvider(fields);
            NeedsRenderingProvider(fields);
            NeedsReferringProvider(fields);
            // Referral providers and relationships are loaded for either the refer-to providers
            // group or the VisitReferredTo field.
            if (NeedsReferToProviders(fields) || NeedsField(fields, FieldNames.VisitReferredTo.ToString()))
            {
                // The context branch goes in three steps: the visit's referrals, then their
                // patient-provider relationships, then those relationships' providers. A step only
                // runs when the one before it found something, so earlier values of relations and
                // referrals can remain.
                if (UseContextObjects)
                {
                    var referralFS = new FetchSpecification(typeof(PatientReferral));
                    referralFS.Qualifier = Neo.Core.Qualifier.Format("VisitUid={0}", visit.VisitUid);

                    var referralList = objectContext.GetLocalObjects<PatientReferral>(referralFS);
                    if (referralList.Count > 0)
                    {
                        FetchSpecification relationshipFS = new FetchSpecification(typeof(PatientProviderRelationship));
                        DynamicQualifier q = new DynamicQualifier();
                        // Several referrals are matched with one OR group over their relationship
                        // ids. A single referral uses a plain equality qualifier.
                        if (referralList.Count > 1)
                        {
                            q.BeginGroupCondition(DynamicQualifier.ConjunctorType.OR);
                            foreach (PatientReferral r in referralList)
                            {
                                q.AppendCondition("PatientProviderRelationshipUid", DynamicQualifier.ComparisonType.Equal, r.PatientProviderRelationshipUid);
                            }
                            q.EndGroupCondition();
                            relationshipFS.Qualifier = q.Qualifer;
                        }
                        else
                        {
                            relationshipFS.Qualifier = Neo.Core.Qualifier.Format("PatientProviderRelationshipUid={0}", referralList[0].PatientProviderRelationshipUid);
                        }

                        relations = objectContext.GetLocalObjects<PatientProviderRelationship>(relationshipFS);
                        if (relations.Count > 0)
                        {
                            FetchSpecification providerFS = new FetchSpecification(typeof(Provider));
                            DynamicQualifier provQ = new DynamicQualifier();
                            if (relations.Count > 1)
                            {
                                provQ.BeginGroupCondition(DynamicQualifier.ConjunctorType.OR);
                                foreach (PatientProviderRelationship r in relations)
                                {
                                    // Relationships without a provider add no condition in the
                                    // multi-relationship case. The single-relationship case below
                                    // uses ProviderUid as it is.
                                    if (r.ProviderUid != Guid.Empty)
                                    {
                                        provQ.AppendCondition("PersonUid", DynamicQualifier.ComparisonType.Equal, r.ProviderUid);
                                    }
                                }
                                provQ.EndGroupCondition();
                                providerFS.Qualifier = provQ.Qualifer;
                            }
                            else
                            {
                                providerFS.Qualifier = Neo.Core.Qualifier.Format("PersonUid={0}", relations[0].ProviderUid);
                            }
                            referrals = objectContext.GetLocalObjects<Provider>(providerFS);
                        }
                    }
                }
                else
                {
                    ProviderFactory providerFactory = new ProviderFactory(objectContext);
                    // In database mode the referred-to providers are loaded by visit id. The
                    // relationships are loaded by patient and visit.
                    referrals = providerFactory.FetchEntityList("LoadReferralsSortedForOPS", new object[] { "@guid", visit.VisitUid });

                    PatientProviderRelationshipFactory refFactory = new PatientProviderRelationshipFactory(context);
                    relations = refFactory.FetchEntityList("LoadVisitCSReferredTo", new object[] { "@PatientUid", patient.PersonUid, "@VisitUid", visit.VisitUid });
                }
            }

            NeedsHistory(fields);

            NeedsAppointment(fields);

            if (NeedsNextAppointment(fields))
            {
                if (UseContextObjects)
                {
                    // The context branch takes all of the patient's appointments sorted by start
                    // time. The database branch asks for appointments from the visit date onward.
                    this.appointments = patient.AppointmentPatient.GetSortedList("StartDateTime", SortDirection.Ascending);
                }
                else
                {
                    // The `as` cast gives null if the fetched list isn't a list of Appointment.
                    this.appointments = this.objectContext.FetchEntityList("LoadPatientFutureAppointments", new object[] { "@PatientUid", visit.PatientUid, "@StartDateTime", visit.VisitDate }) as IEntityObjectList<Appointment>;
                }
            }

            NeedsNextAppointmentAll(fields);

            if (NeedsReimbursementRules(fields) && !UseContextObjects)
            {
                // Only runs in database mode and when a plan for this visit is found.
                InsurancePlan plan = GetInsurancePlanThisVisit();
                if (plan != null)
                {
                    Guid reimbursementRuleGuid = Guid.Empty;
                    // The plan's own rule wins. When it has none, the carrier's rule is used, and
                    // when neither has one no rule is loaded.
                    if (!plan.ReimbursementRuleUid.Equals(Guid.Empty))
                    {
                        reimbursementRuleGuid = plan.ReimbursementRuleUid;
                    }
                    // Inherits from Carrier
                    else if (!plan.InsuranceCarrier.ReimbursementRuleUid.Equals(Guid.Empty))
                    {
                        reimbursementRuleGuid = plan.InsuranceCarrier.ReimbursementRuleUid;
                    }

                    if (!reimbursementRuleGuid.Equals(Guid.Empty))
                    {
                        ListReimbursementRuleFactory ruleFactory = new ListReimbursementRuleFactory(objectContext);
                        IEntityObjectList<ListReimbursementRule> ruleList = ruleFactory.FetchEntityList("LoadReimbursementRule", new object[] { "@uid", reimbursementRuleGuid });
                    }
                }
            }

            if (NeedsAssessments(fields))
            {
                if (UseContextObjects)
                {
                    // Both branches collect the visit's assessment forms. A list of two or more is
                    // then sorted ascending by the property named in _fieldName.
                    FetchSpecification assessmentFS = new FetchSpecification(typeof(VisitAssessmentForm));
                    assessmentFS.Qualifier = Neo.Core.Qualifier.Format("VisitUid={0}", visit.VisitUid);
                    assessments = (IEntityObjectList<VisitAssessmentForm>)objectContext.GetLocalObjects(assessmentFS);
                }
                else
                {
                    VisitAssessmentFormFactory assessmentFactory = new VisitAssessmentFormFactory(objectContext);
                    assessments = assessmentFactory.FetchEntityList("LoadVisitCSAssessmentForms", new object[] { "@VisitUid", visit.VisitUid });
                }
                if (assessments?.Count > 1)
                {
                    assessments.Sort(_fieldName, SortDirection.Ascending);
                }
            }

            // The account load is skipped for visits with no account id, as well as in
            // context-object mode.
            if (!visit.AccountUid.Equals(Guid.Empty) && NeedsVisitAccountFields(fields) && !UseContextObjects)
            {
                AccountFactory accountFactory = new AccountFactory(objectContext);
                accountFactory.FetchEntityList("LoadVisitCSAccount", new object[] { "@AccountUid", visit.AccountUid });
            }

            NeedsConfidentialNote(fields);

            // The medication SIG cache is set up from the context on every successful load,
            // whatever fields were requested.
            MedicationSIG.SetMedicationSIGCache(objectContext);

            return true;
        }
        #endregion
    }
}
