/*
 * Evaluates one insurance reimbursement rule against the procedures of a single visit. It produces
 * a message for each procedure, a list of letter models to print with no duplicates, and
 * enforced-trigger records. The constructor resolves the rule once, taking the plan's rule or else
 * the carrier's, and each public instance method returns early when that rule is missing or
 * inactive. Both the per-procedure Process overload and SaveReimbursementRuleStatus pass each
 * procedure and trigger pair through FireTrigger, which turns patient age and gender, a
 * recent-order window and diagnosis links into a FireTest value. Process fills Documents as a side
 * effect, so read Documents after it runs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FrameworkInterfaces = cyviRix.FrameworkBO.Interfaces;
using BusinessObject = cyviRix.Prm.BusinessObject;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject.NonEntityObjects.CodeUtilities;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Financials
{

    /// <summary>
    /// Holds the visit, the plan and the resolved rule as state shared by every evaluation method,
    /// so one instance serves one visit.
    /// </summary>
    public class ProcessReimbursementRulesServer : FrameworkInterfaces.IProcessReimbursementRulesServer
    {
        /// <summary>
        /// Source of the procedures, diagnoses, patient and data context used by every evaluation
        /// and query below.
        /// </summary>
        protected BusinessObject.Visit visit;
        /// <summary>
        /// May be null when the visit has no plan; the rule then stays null and all rule processing
        /// is skipped.
        /// </summary>
        protected  BusinessObject.InsurancePlan insurancePlan;
        /// <summary>
        /// Null when there is no plan or neither the plan nor its carrier defines a rule. Every
        /// public instance method checks this field, and its Inactive flag, before doing any work.
        /// </summary>
        protected BusinessObject.ListReimbursementRule reimburesmentRule;
        /// <summary>
        /// Accumulates across calls to Process and is never cleared here, so calling Process twice
        /// on one instance keeps earlier letter models.
        /// </summary>
        protected List<BusinessObject.ListLetterModel> documents;

        public ProcessReimbursementRulesServer(BusinessObject.Visit visit)
        {
            this.visit = visit;
            // The plan is looked up once here; later changes to the visit's plan are not seen by
            // this instance.
            insurancePlan = visit.GetInsurancePlan();
            documents = new List<BusinessObject.ListLetterModel> ();
            if (insurancePlan != null)
            {
                // A rule set on the plan takes precedence; the carrier's rule is consulted only
                // when the plan's is null.
                reimburesmentRule = insurancePlan.ReimbursementRule;

                //if doesn't have rule at insurance plan level, check for carrier rule
                if (reimburesmentRule == null)
                {
                    reimburesmentRule = insurancePlan.InsuranceCarrier.ReimbursementRule;
                }
            }
        }

        /// <summary>
        /// Process the insurance plan reimbursement rules againt all the procedures in the visit.  
        /// </summary>
        public void Process()
        {
            // A missing or inactive rule means the visit needs no reimbursement checks, so no
            // documents are collected.
            if (reimburesmentRule == null || reimburesmentRule.Inactive)
            {
                return;
            }

            // Runs the per-procedure overload only for its side effect of adding letter models to
            // documents; its message and out values are discarded.
            foreach (BusinessObject.VisitProcedure visitProcedure in this.visit.VisitProcedureVisit)
            {
                Guid reimbursementRuleTriggerUid;
                List<OrderedItem<BusinessObject.IDiagnosis>> diagnosisList;
                bool diagnosisRule;
                Process(visitProcedure, out reimbursementRuleTriggerUid, out diagnosisRule, out diagnosisList);
            }
        }

        /// <summary>
        /// Returns the message for the first trigger that produces an outcome for this procedure,
        /// or null when none does. The out values report the trigger and diagnoses behind that
        /// outcome. Only triggers with ProcedureRequiresDiagnosis set are evaluated, and triggers
        /// that return NotFired are skipped in favour of the next one.
        /// </summary>
        public String Process(BusinessObject.VisitProcedure visitProcedure, out Guid reimbursementRuleTriggerUid, out bool diagnosisRule, out List<OrderedItem<BusinessObject.IDiagnosis>> diagnosisList)
        {
            // The out values are reset first so callers get defined values even on an early return
            // of null.
            diagnosisList = null;
            diagnosisRule = false;
            reimbursementRuleTriggerUid = Guid.Empty;

            if (reimburesmentRule == null || reimburesmentRule.Inactive)
            {
                return null;
            }

            foreach (BusinessObject.ReimbursementRuleTrigger trigger in reimburesmentRule.ReimbursementRuleTriggerReimbursementRule)
            {
                // Triggers without the diagnosis requirement are ignored here;
                // SaveReimbursementRuleStatus still evaluates them.
                if (trigger.ProcedureRequiresDiagnosis)
                {
                    List<OrderedItem<BusinessObject.IDiagnosis>> triggerDiagnosisList;
                    // Because the trigger requires a diagnosis, FireTrigger takes its early path
                    // and yields NotFired, FireAndLinkDiagnosis or FireAndSetPassFlag.
                    BusinessObject.ReimbursementRuleTrigger.FireTest testTriggerResult = FireTrigger(trigger, visitProcedure, out triggerDiagnosisList);

                    if (testTriggerResult == BusinessObject.ReimbursementRuleTrigger.FireTest.FiredSetReimbursementFlag || testTriggerResult == BusinessObject.ReimbursementRuleTrigger.FireTest.FireAndLinkDiagnosis)
                    {
                        // The list is created lazily, so diagnosisList stays null unless some
                        // trigger fired.
                        if (diagnosisList == null)
                        {
                            diagnosisList = new List<OrderedItem<BusinessObject.IDiagnosis>>();
                        }
                        // Appends whatever FireTrigger collected for this trigger to the caller's
                        // list.
                        diagnosisList.AddRange(triggerDiagnosisList);

                        reimbursementRuleTriggerUid = trigger.ReimbursementRuleTriggerUid;
                        diagnosisRule = trigger.ProcedureRequiresDiagnosis;

                        //document should be printed when procedure being verified
                        BusinessObject.ListLetterModel letterModel = null;

                        // The trigger's first linked letter model wins. The rule-level letter
                        // model is used only when the trigger has none and the rule's
                        // LetterModelUid is set.
                        if (trigger.RelReimbursementRuleLetterModelReimbursementRuleTrigger.Count > 0)
                        {
                            letterModel = trigger.RelReimbursementRuleLetterModelReimbursementRuleTrigger[0].LetterModel;
                        }
                        else if (reimburesmentRule.LetterModelUid != Guid.Empty)
                        {
                            letterModel = reimburesmentRule.LetterModel;
                        }

                        // Contains keeps each letter model in the list once, even when several
                        // procedures fire the same trigger.
                        if (letterModel != null && !documents.Contains(letterModel))
                        {
                            documents.Add(letterModel);
                        }

                        // FireAndLinkDiagnosis means the procedure has no linked diagnosis in the
                        // trigger's range. The user is asked to associate diagnoses, with the
                        // trigger message appended when one exists.
                        if (testTriggerResult == BusinessObject.ReimbursementRuleTrigger.FireTest.FireAndLinkDiagnosis)
                        {
                            if (trigger.Message != null && trigger.Message.Length > 0)
                            {
                                return "Reimbursement Rules may be associated with this Patient Note.  Please perform Diagnosis Association so that Reimbursement Rules may be evaluated:  " + trigger.Message;
                            }
                            return "Reimbursement Rules may be associated with this Patient Note.  Please perform Diagnosis Association so that Reimbursement Rules may be evaluated.  Procedure " + visitProcedure.Code + " should be reviewed.";
                        }

                        // A non-empty trigger message replaces the generic text that names the
                        // procedure code.
                        if (trigger.Message != null && trigger.Message.Length > 0)
                        {
                            return trigger.Message;
                        }

                        return "Procedure " + visitProcedure.Code + " is not associated to a reimbursable diagnosis.";
                    }
                    else if (testTriggerResult == BusinessObject.ReimbursementRuleTrigger.FireTest.NotFiredNoDiagnosis)
                    {
                        return "Please perform Diagnosis Association so that Reimbursement Rules may be evaluated.";
                    }
                    else if (testTriggerResult == BusinessObject.ReimbursementRuleTrigger.FireTest.FireAndSetPassFlag)
                    {
                        return null;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Creates/Updates enforced triggers for all the procedures in the visit.
        /// </summary>
        public void SaveReimbursementRuleStatus()
        {
            // Same guard as Process; without a usable rule no enforced records are created or
            // touched.
            if (reimburesmentRule == null || reimburesmentRule.Inactive)
            {
                return;
            }

            // One factory is shared by all CreateUpdateEnforcedTrigger calls in this pass.
            BusinessObject.RelReimbursementRuleEnforcedFactory enforcedFactory = new BusinessObject.RelReimbursementRuleEnforcedFactory(visit.Context);
            foreach (BusinessObject.VisitProcedure visitProcedure in this.visit.VisitProcedureVisit)
            {
                // Unlike Process, every trigger is evaluated here, whether or not it requires a
                // diagnosis, and every firing trigger gets a record rather than only the first.
                foreach (BusinessObject.ReimbursementRuleTrigger trigger in reimburesmentRule.ReimbursementRuleTriggerReimbursementRule)
                {
                    List<OrderedItem<BusinessObject.IDiagnosis>> diagnosisList;
                    BusinessObject.ReimbursementRuleTrigger.FireTest testTriggerResult = FireTrigger(trigger, visitProcedure, out diagnosisList);

                    //create or update the enforced item where rule was triggered. 
                    if (testTriggerResult == BusinessObject.ReimbursementRuleTrigger.FireTest.FiredSetReimbursementFlag || testTriggerResult == BusinessObject.ReimbursementRuleTrigger.FireTest.FireAndLinkDiagnosis)
                    {
                        // The true argument is passed for the inSO parameter, which
                        // CreateUpdateEnforcedTrigger does not read.
                        CreateUpdateEnforcedTrigger(enforcedFactory, visitProcedure.VisitProcedureUid, true, trigger);
                    }
                }
            }
        }

        /// <summary>
        /// Exposes the internal list itself, so callers see later additions and can change its
        /// contents.
        /// </summary>
        public List<BusinessObject.ListLetterModel> Documents
        {
            get
            {
                return documents;
            }
        }

        /// <summary>
        /// Builds a newline-separated report of procedures that are not deleted and either have no
        /// linked diagnoses or carry ReimbursementRuleDiagnosis without ReimbursementRuleOverride.
        /// It returns true if any line was written. For example, two procedures "A" and "B" with no
        /// diagnoses give "(A) nameA", a newline, then "(B) nameB", with no trailing newline.
        /// </summary>
        public static bool ProcessVisitProcedureDiagnosis(BusinessObject.Visit visit, out String message)
        {
            bool isDirty = false;
            StringBuilder builder = new StringBuilder();

            foreach (BusinessObject.VisitProcedure visitProcedure in visit.VisitProcedureVisit)
            {
                if (!visitProcedure.IsDelete)
                {
                    if (visitProcedure.VisitProcedureDiagnosisVisitProcedure.Count == 0)
                    {
                        // A newline goes before each entry after the first, which keeps separators
                        // only between entries.
                        if (builder.Length > 0)
                        {
                            builder.AppendLine();
                        }
                        builder.AppendFormat("({0}) {1}", visitProcedure.Code, visitProcedure.Name);
                        isDirty = true;
                    }
                    else if (visitProcedure.ReimbursementRuleDiagnosis && !visitProcedure.ReimbursementRuleOverride)
                    {
                        if (builder.Length > 0)
                        {
                            builder.AppendLine();
                        }
                        builder.AppendFormat("({0}) {1} violated a diagnosis reimbursement rule", visitProcedure.Code, visitProcedure.Name);
                        isDirty = true;
                    }
                }
            }
            // The message is an empty string when nothing was reported, and the return value is
            // then false.
            message = builder.ToString();
            return isDirty;
        }

        /// <summary>
        /// Test if the trigger should 'fire'; which means the procedure does not meet the user defined requirements to file with the carrier.
        /// </summary>
        /// <param name="trigger"></param>
        /// <param name="visitProcedure"></param>
        /// <returns></returns>
        private BusinessObject.ReimbursementRuleTrigger.FireTest FireTrigger(BusinessObject.ReimbursementRuleTrigger trigger, BusinessObject.VisitProcedure visitProcedure,out List<OrderedItem<BusinessObject.IDiagnosis>> diagnosisList)
        {
            //test if trigger should 'fire', if diagnosis is not required, do not test for diagnosis being associated with the procedure.
            BusinessObject.ReimbursementRuleTrigger.FireTest fireTest = BusinessObject.ReimbursementRuleTrigger.FireTest.NotFired;
            bool inSO;
            bool withinWindow;
            bool meetsAgeRequirement;
            bool meetsGenderRequirement;

            // The non-null list doubles as the switch for the diagnosis-requirement path below;
            // triggers without the requirement get a null list.
            if (trigger.ProcedureRequiresDiagnosis)
            {
                 diagnosisList = new List<OrderedItem<BusinessObject.IDiagnosis>>();
            }
            else
            {
                diagnosisList = null;
            }
            
            //only check trigger if procedure is a part of the rule.
            int count = trigger.RelReimbursementRuleProcedureReimbursementRuleTrigger.Count;

            if (count > 0)
            {
                // The entries are compared by ProcedureUid, so the trigger applies to any visit
                // procedure of that procedure type.
                for (int i = 0; i < count; i++)
                {
                    if (((BusinessObject.RelReimbursementRuleProcedure)trigger.RelReimbursementRuleProcedureReimbursementRuleTrigger[i]).ProcedureUid.Equals(visitProcedure.ProcedureUid))
                    {
                        //test behaviors for appropriate trigger behavior.
                        if (!trigger.IsDBNullValue("DaysSinceLastTest") && trigger.DaysSinceLastTest > 0)
                        {
                            // The window is checked only when DaysSinceLastTest is non-null and
                            // positive; otherwise withinWindow is false and cannot force a fire.
                            withinWindow = ProcedureWithinWindow(((BusinessObject.RelReimbursementRuleProcedure)trigger.RelReimbursementRuleProcedureReimbursementRuleTrigger[i]).Procedure.Code, trigger.DaysSinceLastTest);
                        }
                        else
                        {
                            withinWindow = false;
                        }
                        // Age and gender are evaluated for every matching trigger; a failed
                        // demographic check counts toward firing on the path without the diagnosis
                        // requirement.
                        meetsAgeRequirement = TestAgeForTrigger(visit.Patient, trigger);
                        meetsGenderRequirement = TestGenderForTrigger(visit.Patient, trigger);
                        //get valid diagnosis for the user defined search criteria.
                        bool diagnosisInVisit = false; //tests if diagnosis is in visit; to replace mapped test for ProcedureRequiresDiagnosis
                        bool bLinked = false;  //tests if diagnosis is linked to the procedure.

                        //limit the diagnosis list to the where clause defined criteria only if required.
                        if (diagnosisList != null)
                        {
                            // On the diagnosis-requirement path, a patient outside the age or
                            // gender limits makes the trigger not apply at all.
                            if (!meetsGenderRequirement || !meetsAgeRequirement)
                            {
                                //no other filter, return without checking for procedure
                                return BusinessObject.ReimbursementRuleTrigger.FireTest.NotFired;
                            }
                            // The diagnosisList argument is not filled by IsProcedureMapped, so on
                            // this path the list returned to the caller stays empty.
                            if (!IsProcedureMapped(visitProcedure, trigger, diagnosisList))
                            {
                                return BusinessObject.ReimbursementRuleTrigger.FireTest.FireAndLinkDiagnosis;
                            }
                            return BusinessObject.ReimbursementRuleTrigger.FireTest.FireAndSetPassFlag;
                        }

                        //test for linked diagnoses
                        bLinked = GetProcedureMapping(visitProcedure.ProcedureUid, trigger, !visitProcedure.IsPerformed, out inSO);

                        //if not linked, test for diagnosis being in visit.
                        if (!bLinked)
                        {
                            // Reached only when the procedure has no linked diagnosis whose
                            // DisplayOrder is non-zero.
                            int diagnosisCount = trigger.RelReimbursementRuleDiagnosisReimbursementRuleTrigger.Count;

                            //only check for diagnosis as a part of the trigger if the trigger has diagnoses.
                            if (diagnosisCount > 0)
                            {
                                //if any of the diagnosis in the list is in the visit, stop without firing
                                diagnosisInVisit = DiagnosisInVisit(trigger);
                                // A trigger diagnosis present anywhere in the visit stops
                                // evaluation and leaves the result NotFired.
                                if (diagnosisInVisit)
                                {
                                    break;
                                }
                            }
                        }
                        // The trigger fires when the range match equals PositiveTest, when an
                        // order falls inside the window, or when age or gender fails. For example,
                        // PositiveTest false with linked diagnoses, none in range, gives false ==
                        // false, so it fires, and the result is FiredSetReimbursementFlag.
                        // PositiveTest true with no links, no window hit and demographics met
                        // gives NotFiredNoDiagnosis.
                        fireTest = SetFiredFlag((inSO == trigger.PositiveTest) || withinWindow || !meetsGenderRequirement || !meetsAgeRequirement, bLinked);
                        break;
                    }
                }
            }
            return fireTest;
        }

        /// <summary>
        /// Test patient age against trigger age range.
        /// </summary>
        /// <param name="patient"></param>
        /// <param name="trigger"></param>
        /// <returns></returns>
        private bool TestAgeForTrigger(BusinessObject.Patient patient, BusinessObject.ReimbursementRuleTrigger trigger)
        {
            // A bound that is DB-null counts as satisfied, so a trigger with neither bound accepts
            // every age.
            bool fromValue = true;
            bool toValue = true;

            if (!trigger.IsDBNullValue("AgeRangeFrom"))
            {
                // Both bounds are inclusive. With From 18 and To 65, ages 18 and 65 pass; age 17
                // fails.
                fromValue = patient.Person.AgeInYears >= trigger.AgeRangeFrom;
            }

            if (!trigger.IsDBNullValue("AgeRangeTo"))
            {
                toValue = patient.Person.AgeInYears <= trigger.AgeRangeTo;
            }

            return fromValue && toValue;
        }

        /// <summary>
        /// Test patient gender against the trigger gender
        /// </summary>
        /// <param name="patient"></param>
        /// <param name="trigger"></param>
        /// <returns></returns>
        private bool TestGenderForTrigger(BusinessObject.Patient patient, BusinessObject.ReimbursementRuleTrigger trigger)
        {
            // With no GenderUid on the trigger, every patient meets the gender requirement.
            bool patientGender = true;

            if (!trigger.IsDBNullValue("GenderUid"))
            {
                patientGender = (patient.Person.GenderUid.Equals(trigger.GenderUid));
            }
           
            return patientGender;
        }

        /// <summary>
        /// Returns true if the procedurCode falls within the number of days from current visit date.
        /// </summary>
        /// <param name="procedureCode"></param>
        /// <param name="withinDays"></param>
        /// <returns></returns>
        private bool ProcedureWithinWindow(string procedureCode, int withinDays)
        {
            // The window starts at today's local midnight converted to UTC, minus withinDays. With
            // 30 days, orders dated on or after that point 30 days back count.
            TimeSpan ts = new TimeSpan(withinDays, 0, 0, 0);
            DateTime dateFrom = DateTime.Today.ToUniversalTime().Subtract(ts);

            BusinessObject.ViewResultTrackingFactory resultTrackingFactory = new BusinessObject.ViewResultTrackingFactory(visit.Context);
            Neo.Core.FetchSpecification fetch = new Neo.Core.FetchSpecification();
            fetch.SortOrderings = new Neo.Core.PropertyComparer[] { new Neo.Core.PropertyComparer("OrderDateTime", Neo.Core.SortDirection.Descending) };
            // Matches this patient's non-deleted result-tracking rows whose CPT equals the
            // procedure code and whose OrderType is SO or SP.
            fetch.Qualifier = Neo.Core.Qualifier.Format("PatientUid = {0} and CPT = {1} and (OrderType = 'SO' or OrderType = 'SP') and IsDelete = 0", visit.PatientUid, procedureCode);
            Neo.Core.IEntityObjectList<BusinessObject.ViewResultTracking> resultTrackings = resultTrackingFactory.Find(fetch);

            if (resultTrackings != null && resultTrackings.Count > 0)
            {
                // Although results are sorted newest first, the loop returns on any row inside the
                // window, so the order does not change the answer.
                foreach (BusinessObject.ViewResultTracking resultTracking in resultTrackings)
                {
                    // Compare is <= 0 when the order date is on or after dateFrom, making the
                    // start of the window inclusive.
                    if (DateTime.Compare(dateFrom, (DateTime)resultTracking.OrderDate) <= 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private bool TestForMatchToRule(BusinessObject.ReimbursementRuleTrigger trigger, BusinessObject.IDiagnosis mappedDiagnosis)
        {
            // Delegates to the diagnosis's IsInRange, using the trigger itself as the range
            // definition.
            if (mappedDiagnosis.IsInRange(trigger))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Examines only the first visit procedure whose ProcedureUid matches, which may not be the
        /// one being evaluated if the visit lists that procedure twice. Returns whether it has any
        /// diagnosis link with non-zero DisplayOrder. The out value reports whether one of those
        /// links falls in the trigger's range; the useSO argument is not read.
        /// </summary>
        private bool GetProcedureMapping(Guid procedureGuid, BusinessObject.ReimbursementRuleTrigger trigger,bool useSO, out bool diagnosisInVisit)
        {
            bool bMapped = false;
            diagnosisInVisit = false;
            Guid visitProcedureGuid = Guid.Empty;

            foreach (BusinessObject.VisitProcedure visitProcedure in this.visit.VisitProcedureVisit)
            {
                if (visitProcedure.ProcedureUid.Equals(procedureGuid))
                {
                    if (visitProcedure.VisitProcedureDiagnosisVisitProcedure != null && visitProcedure.VisitProcedureDiagnosisVisitProcedure.Count > 0)
                    {
                        foreach (BusinessObject.VisitProcedureDiagnosis visitProcedureDiagnosis in visitProcedure.VisitProcedureDiagnosisVisitProcedure)
                        {
                            // Links with DisplayOrder 0 are skipped, so they count neither as
                            // mapped nor as a match.
                            if (visitProcedureDiagnosis.DisplayOrder != 0)
                            {
                                bMapped = true;
                                diagnosisInVisit = this.TestForMatchToRule(trigger, visitProcedureDiagnosis.VisitDiagnosis);
                                if (diagnosisInVisit)
                                {
                                    // Stops at the first in-range diagnosis. Since bMapped is
                                    // already true, later links cannot change the result.
                                    break;
                                }
                            }
                        }
                    }
                    // Breaks after the first matching procedure, even when it has no diagnoses.
                    break;
                }
            }

            return bMapped;
        }

        /// <summary>
        /// Returns true when the visit procedure is listed on the trigger and any of its linked
        /// diagnoses, whatever its DisplayOrder, falls within the trigger's search definition.
        /// </summary>
        private bool IsProcedureMapped(BusinessObject.VisitProcedure visitProcedure, BusinessObject.ReimbursementRuleTrigger trigger, List<OrderedItem<BusinessObject.IDiagnosis>> diagnosisList)
        {
            foreach (BusinessObject.RelReimbursementRuleProcedure trp in trigger.RelReimbursementRuleProcedureReimbursementRuleTrigger)
            {
                DiagnosisSearchDefinition definition = trigger.SearchDefinition;
                DiagnosisSearchDefinition visitProcedureDefinition = definition;
                // A non-empty DiagnosisSearchDefinitionUid means the definition refers to a stored
                // list definition. That list's Definition string is loaded and parsed into a fresh
                // definition used for the range test instead of the reference.
                if (definition.DiagnosisSearchDefinitionUid != System.Guid.Empty)
                {
                    //if diagnosis search definition is referring to a list.  Clone the list definition to the definition that we are going to execute.
                    //Will have to go up to list definition use the actual definition string before removing recursion for the diagnosis definition.
                    BusinessObject.ListDiagnosisSearchDefinitionFactory diagnosisSearchFactory = new BusinessObject.ListDiagnosisSearchDefinitionFactory(visitProcedure.Context);
                    BusinessObject.ListDiagnosisSearchDefinition listDefinition = (BusinessObject.ListDiagnosisSearchDefinition)diagnosisSearchFactory.FindObject(definition.DiagnosisSearchDefinitionUid);
                    string definitionCriteria = listDefinition.Definition;
                    visitProcedureDefinition = new DiagnosisSearchDefinition(definitionCriteria);
                }
                // The definition is resolved before this check, so the lookup runs for every
                // procedure entry of the trigger, not only the matching one.
                if (trp.ProcedureUid == visitProcedure.ProcedureUid)
                {
                    foreach (BusinessObject.VisitProcedureDiagnosis visitProcedureDiagnosis in visitProcedure.VisitProcedureDiagnosisVisitProcedure)
                    {
                        if(((BusinessObject.IDiagnosis)visitProcedureDiagnosis.VisitDiagnosis).IsInRange(visitProcedureDefinition))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        private bool DiagnosisInVisit(BusinessObject.IDiagnosisSearchDefinition diagnosisSearchDefinition)
        {
            // An empty visit diagnosis list returns false immediately.
            if (visit.VisitDiagnosisVisit.Count < 1)
            {
                return false;
            }
            foreach (BusinessObject.VisitDiagnosis visitDiagnosis in visit.VisitDiagnosisVisit)
            {
                // Deleted visit diagnoses are ignored, so only active diagnoses can stop a trigger
                // from firing.
                if (!visitDiagnosis.IsDelete && ((BusinessObject.IDiagnosis)visitDiagnosis).IsInRange(diagnosisSearchDefinition))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the following enumerated value to indicate trigger status.
        /// A = false, B = true, P = false, N = true.
        /// A = No SO
        /// B = Has SO
        /// P = Has Diagnosis
        /// N = No Diagnosis
        /// </summary>
        private BusinessObject.ReimbursementRuleTrigger.FireTest SetFiredFlag(bool fired, bool mapped)
        {
            if (fired)
            {
                //fire;
                if (mapped)
                {
                    //This condition will always look for diagnosis to be mapped to the procedure.
                    //Ok to use ProcedureRequiresDiagnosis, since it is the initial test that calls this method.
                    return BusinessObject.ReimbursementRuleTrigger.FireTest.FiredSetReimbursementFlag;
                }
                return BusinessObject.ReimbursementRuleTrigger.FireTest.FireAndLinkDiagnosis;
            }
            if (mapped)
            {
                return BusinessObject.ReimbursementRuleTrigger.FireTest.FireAndSetPassFlag;
            }
            //no fire, no diagnosis
            return BusinessObject.ReimbursementRuleTrigger.FireTest.NotFiredNoDiagnosis;
        }

        /// <summary>
        /// Looks up a visit diagnosis already loaded in the visit's context by matching the given
        /// Guid against DiagnosisUid for this visit.
        /// </summary>
        private BusinessObject.VisitDiagnosis GetVisitDiagnosis(System.Guid visitDiagnosisUid)
        {
            Neo.Core.FetchSpecification fetch = new Neo.Core.FetchSpecification(typeof(BusinessObject.VisitDiagnosis));
            fetch.Qualifier = Neo.Core.Qualifier.Format("VisitUid={0} AND DiagnosisUid={1}", visit.VisitUid, visitDiagnosisUid);
            BusinessObject.VisitDiagnosis visitSourceObject = (BusinessObject.VisitDiagnosis)visit.Context.GetLocalObject(fetch);
            return visitSourceObject;
        }

        /// <summary>
        /// Reuses the trigger's enforced record for this visit procedure if one exists, otherwise
        /// creates one through the factory. It then overwrites its trigger, procedure and message
        /// fields, so repeated saves update one record instead of adding more.
        /// </summary>
        private void CreateUpdateEnforcedTrigger(BusinessObject.RelReimbursementRuleEnforcedFactory enforcedFactory, System.Guid VisitSxUid, bool inSO, BusinessObject.ReimbursementRuleTrigger trigger)
        {
            //find if the rule trigger was already enforced for the procedure
            BusinessObject.RelReimbursementRuleEnforced reimbursementRuleEnforced = null;
            foreach (BusinessObject.RelReimbursementRuleEnforced enfTemp in trigger.RelReimbursementRuleEnforcedReimbursementRuleTrigger)
            {
                // The search covers only this trigger's records, so each trigger keeps its own
                // record for a procedure.
                if (enfTemp.VisitProcedureUid.Equals(VisitSxUid))
                {
                    reimbursementRuleEnforced = enfTemp;
                    break;
                }
            }
            if (reimbursementRuleEnforced == null)
            {
                //existing one not found, create a new one.
                reimbursementRuleEnforced = enforcedFactory.CreateObject();
            }
            reimbursementRuleEnforced.ReimbursementRuleTriggerUid = trigger.ReimbursementRuleTriggerUid;
            reimbursementRuleEnforced.VisitProcedureUid = VisitSxUid;
            // When the trigger has no letter model, LetterModelUid is left as it was, keeping any
            // earlier value on a reused record.
            if (trigger.RelReimbursementRuleLetterModelReimbursementRuleTrigger.Count > 0)
            {
                reimbursementRuleEnforced.LetterModelUid = trigger.RelReimbursementRuleLetterModelReimbursementRuleTrigger[0].LetterModelUid;
            }
            reimbursementRuleEnforced.Message = trigger.Message;
        }
    }
}
