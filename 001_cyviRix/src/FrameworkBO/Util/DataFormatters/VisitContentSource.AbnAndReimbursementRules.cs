using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Web;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;

namespace FrameworkBO.Util.DataFormatters
{
    public partial class VisitContentSource : ContentSourceBase
    {
        #region private methods do not edit

        private void FormatInternalServicesField(Visit visit, IEntityObjectList<VisitProcedureDiagnosis> vpDxs, bool performed)
        {
            IEntityObjectList<VisitProcedure> vprocs = visit.VisitProcedureVisit.GetSortedList("DisplayOrder", SortDirection.Ascending);
            IEntityObjectList<VisitDiagnosis> vdx = visit.VisitDiagnosisVisit.GetSortedList("DisplayOrder", SortDirection.Ascending);
            //Dictionary should never have more than 12 items, but putting it in case CMS gives us more leeway later.
            Dictionary<string, string> mappedDX = new Dictionary<string, string>();
            if (vdx != null)
            {
                for (int i = 0; i < vdx.Count && i < 12; i++)
                {
                    if (vdx[i].Diagnosis != null)
                    {
                        string code = vdx[i].Diagnosis.Code9;
                        if (code != null)
                        {
                            if (!mappedDX.ContainsKey(code))
                            {
                                mappedDX.Add(code, ((i + 1).ToString()));
                            }
                        }
                    }
                }
            }


            foreach (VisitProcedure vproc in vprocs)
            {
                if (!vproc.IsDelete && vproc.NegationReasonUid == Guid.Empty && !vproc.Procedure.DefaultDontClaim)
                {
                    writer.WriteStartElement("ServicesPerformedInternal");
                    writer.WriteElementString("CPT", vproc.Code);
                    if (vproc.BillStartTime.HasValue)
                    {
                        FormatDateNode("BillFromDate", (DateTime)vproc.BillStartTime);
                    }
                    if (vproc.BillEndTime.HasValue)
                    {
                        FormatDateNode("BillToDate", (DateTime)vproc.BillEndTime);
                    }
                    if ((vproc.ProcedureModifier1Uid != Guid.Empty) && (vproc.ProcedureModifier1 != null) && IsNotEmptyString(vproc.ProcedureModifier1.ANSICode))
                    {
                        writer.WriteElementString("Modifier1", vproc.ProcedureModifier1.ANSICode);
                    }
                    if ((vproc.ProcedureModifier2Uid != Guid.Empty) && (vproc.ProcedureModifier2 != null) && IsNotEmptyString(vproc.ProcedureModifier2.ANSICode))
                    {
                        writer.WriteElementString("Modifier2", vproc.ProcedureModifier2.ANSICode);
                    }
                    if ((vproc.ProcedureModifier3Uid != Guid.Empty) && (vproc.ProcedureModifier3 != null) && IsNotEmptyString(vproc.ProcedureModifier3.ANSICode))
                    {
                        writer.WriteElementString("Modifier3", vproc.ProcedureModifier3.ANSICode);
                    }
                    if ((vproc.ProcedureModifier4Uid != Guid.Empty) && (vproc.ProcedureModifier4 != null) && IsNotEmptyString(vproc.ProcedureModifier4.ANSICode))
                    {
                        writer.WriteElementString("Modifier4", vproc.ProcedureModifier4.ANSICode);
                    }
                    if (vproc.UnitNull.HasValue)
                    {
                        writer.WriteElementString("Unit", vproc.Unit.ToString());
                    }
                    if (vpDxs != null)
                    {
                        bool linkDxs = false;
                        foreach (VisitProcedureDiagnosis vpDx in vpDxs)
                        {
                            if (vpDx.VisitProcedureUid == vproc.VisitProcedureUid)
                            {
                                if (!linkDxs)
                                {
                                    linkDxs = true;
                                    writer.WriteStartElement("LinkedDXs");
                                }
                                string code = vpDx.VisitDiagnosis.Diagnosis.Code9;
                                if (code != null)
                                {
                                    if (mappedDX.ContainsKey(code))
                                    {
                                        writer.WriteElementString("LinkedDX", mappedDX[code]?.Trim() ?? string.Empty);
                                    }
                                }
                            }
                        }
                        if (linkDxs)
                        {
                            writer.WriteEndElement();
                        }
                    }
                    writer.WriteEndElement();
                }
            }
        }
        private void GetABNProcedures()
        {
            ArrayList abnProcs = new ArrayList();
            ArrayList estimatedFees = new ArrayList();
            IEntityObjectList<VisitProcedure> vprocs = visit.VisitProcedureVisit.GetSortedList("DisplayOrder", SortDirection.Ascending);
            for (int i = 0; i < vprocs.Count; i++)
            {
                VisitProcedure vproc = vprocs[i];
                if (vproc.ABNStatusUid == SystemGuid.ABNRequiredUid)
                {
                    abnProcs.Add(vproc.Name);
                    estimatedFees.Add(vproc.ABNEstimatedFee);
                }
            }
            if (abnProcs.Count > 0)
            {
                writer.WriteStartElement(Prefix + FieldNames.ABNProcedures.ToString());
                writer.WriteStartElement("Table");
                List<string> attributes = new List<string>();
                attributes.Add(_fieldName);
                attributes.Add("D. Services");
                attributes.Add("Width");
                attributes.Add("150");
                FormatElementNoPrefix(FieldNames.Header.ToString(), "", attributes);
                attributes.Clear();
                attributes.Add(_fieldName);
                attributes.Add("E. Reason Medicare May Not Pay");
                attributes.Add("Width");
                attributes.Add("150");
                FormatElementNoPrefix(FieldNames.Header.ToString(), "", attributes);
                attributes.Clear();
                attributes.Add(_fieldName);
                attributes.Add("F. Estimated Cost");
                attributes.Add("Width");
                attributes.Add("150");
                FormatElementNoPrefix(FieldNames.Header.ToString(), "", attributes);
                attributes.Clear();
                for (int i = 0; i < abnProcs.Count; i++)
                {
                    writer.WriteStartElement(FieldNames.Row.ToString());
                    FormatElementNoPrefix(FieldNames.Column.ToString(), (string)abnProcs[i]);
                    FormatElementNoPrefix(FieldNames.Column.ToString(), "Medicare does not pay for this service for your condition.");
                    FormatElementNoPrefix(FieldNames.Column.ToString(), String.Format("{0:N2}", estimatedFees[i]));
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteStartElement(Prefix + FieldNames.ABNProceduresSpanish.ToString());
                writer.WriteStartElement("Table");
                attributes.Clear();
                attributes.Add(_fieldName);
                attributes.Add("D. Servicios");
                attributes.Add("Width");
                attributes.Add("150");
                FormatElementNoPrefix(FieldNames.Header.ToString(), "", attributes);
                attributes.Clear();
                attributes.Add(_fieldName);
                attributes.Add("E. Razón por la que no está cubierto por Medicare");
                attributes.Add("Width");
                attributes.Add("150");
                FormatElementNoPrefix(FieldNames.Header.ToString(), "", attributes);
                attributes.Clear();
                attributes.Add(_fieldName);
                attributes.Add("F. Costo estimado");
                attributes.Add("Width");
                attributes.Add("150");
                FormatElementNoPrefix(FieldNames.Header.ToString(), "", attributes);
                attributes.Clear();
                for (int i = 0; i < abnProcs.Count; i++)
                {
                    writer.WriteStartElement(FieldNames.Row.ToString());
                    FormatElementNoPrefix(FieldNames.Column.ToString(), (string)abnProcs[i]);
                    FormatElementNoPrefix(FieldNames.Column.ToString(), "Medicare no paga éste servicio por su condición.");
                    FormatElementNoPrefix(FieldNames.Column.ToString(), String.Format("{0:N2}", estimatedFees[i]));
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
        private void GetReimbursementRuleProcedures()
        {
            if (!NeedsReimbursementRules(null))
            {
                return;
            }
            ArrayList procCodes = new ArrayList();
            ArrayList messages = new ArrayList();
            InsurancePlan insPlan = GetInsurancePlanThisVisit();
            if (insPlan != null)
            {
                ListReimbursementRule reimburseRule = insPlan.ReimbursementRule;
                if (reimburseRule == null || reimburseRule.Equals(Guid.Empty) || reimburseRule.Inactive)
                {
                    reimburseRule = insPlan.InsuranceCarrier.ReimbursementRule;
                }
                if (reimburseRule != null && !(reimburseRule.Equals(Guid.Empty)) && !reimburseRule.Inactive)
                {
                    foreach (ReimbursementRuleTrigger trigger in reimburseRule.ReimbursementRuleTriggerReimbursementRule)
                    {
                        // First check "Procedures Not Performed"
                        foreach (VisitProcedure vp in visit.VisitProcedureVisit)
                        {
                            if (!vp.IsPerformed)
                            {
                                if (vp.RelReimbursementRuleEnforcedVisitProcedure.Count > 0)
                                {
                                    if (vp.RelReimbursementRuleEnforcedVisitProcedure[0].ReimbursementRuleTriggerUid.Equals(trigger.ReimbursementRuleTriggerUid))
                                    {
                                        procCodes.Add(vp.Procedure.ShortDescription);
                                        if (IsNotEmptyString(trigger.Message))
                                        {
                                            messages.Add(vp.Name + ":  " + trigger.Message);
                                            continue;
                                        }
                                        messages.Add(vp.Name);
                                        continue;
                                    }
                                }
                                ReimbursementRuleTrigger.FireTest triggerFired = FireTrigger(trigger, vp.ProcedureUid, true);
                                if (triggerFired == ReimbursementRuleTrigger.FireTest.FirednMapped || triggerFired == ReimbursementRuleTrigger.FireTest.FirednNotMapped)
                                {
                                    procCodes.Add(vp.Procedure.ShortDescription);
                                    if (IsNotEmptyString(trigger.Message))
                                    {
                                        messages.Add(vp.Name + ":  " + trigger.Message);
                                        continue;
                                    }
                                    messages.Add(vp.Name);
                                }
                            }
                        }

                        // Now check "Procedures Performed"
                        foreach (VisitProcedure vp in visit.VisitProcedureVisit)
                        {
                            if (vp.IsPerformed)
                            {
                                if (vp.RelReimbursementRuleEnforcedVisitProcedure.Count > 0)
                                {
                                    if (vp.RelReimbursementRuleEnforcedVisitProcedure[0].ReimbursementRuleTriggerUid.Equals(trigger.ReimbursementRuleTriggerUid))
                                    {
                                        procCodes.Add(vp.Procedure.ShortDescription);
                                        if (IsNotEmptyString(trigger.Message))
                                        {
                                            messages.Add(vp.Name + ":  " + trigger.Message);
                                            continue;
                                        }
                                        messages.Add(vp.Name);
                                        continue;
                                    }
                                }
                                ReimbursementRuleTrigger.FireTest triggerFired = FireTrigger(trigger, vp.ProcedureUid, false);
                                if (triggerFired == ReimbursementRuleTrigger.FireTest.FirednMapped || triggerFired == ReimbursementRuleTrigger.FireTest.FirednNotMapped)
                                {
                                    procCodes.Add(vp.Procedure.ShortDescription);
                                    if (IsNotEmptyString(trigger.Message))
                                    {
                                        messages.Add(vp.Name + ":  " + trigger.Message);
                                    }
                                    else
                                    {
                                        messages.Add(vp.Name);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (procCodes.Count > 0)
            {
                FormatElement(FieldNames.ReimbursementRuleServicesParagraph.ToString(), SemicolonSeparatedList(procCodes));
            }
            if (messages.Count > 0)
            {
                FormatElement(FieldNames.ReimbursementRuleServicesCodesAndReasons.ToString(), NewLineSeparatedList(messages));
            }
        }

        private InsurancePlan GetInsurancePlanThisVisit()
        {
            InsurancePlan insPlan = null;
            if (visit.Account != null)
            {
                AccountPeriod accountPeriod = visit.Account.GetAccountPeriod((DateTime)visit.VisitDate);
                if (accountPeriod != null)
                {
                    AccountInsurance accIns = accountPeriod.GetPrimaryInsurance();
                    if (accIns != null)
                    {
                        insPlan = accIns.PersonInsurancePlan.InsurancePlan;
                    }
                }
            }
            return insPlan;
        }

        private ReimbursementRuleTrigger.FireTest FireTrigger(ReimbursementRuleTrigger trigger, Guid procedureGuid, bool inSO)
        {
            ReimbursementRuleTrigger.FireTest triggerFired = default(ReimbursementRuleTrigger.FireTest);
            bool diagnosesMatch;
            bool proceduresWithinWindow;
            bool ageMatch;
            bool genderMatch;
            bool procedureMapped;
            int relCount = trigger.RelReimbursementRuleProcedureReimbursementRuleTrigger.Count;
            if (relCount > 0)
            {
                for (int i = 0; i < relCount; i++)
                {
                    if (trigger.RelReimbursementRuleProcedureReimbursementRuleTrigger[i].ProcedureUid.Equals(procedureGuid))
                    {
                        if (!trigger.IsDBNullValue("DaysSinceLastTest") && trigger.DaysSinceLastTest > 0)
                        {
                            proceduresWithinWindow = ProcedureWithinWindow(trigger.RelReimbursementRuleProcedureReimbursementRuleTrigger[i].Procedure.Code, trigger.DaysSinceLastTest);
                        }
                        else
                        {
                            proceduresWithinWindow = false;
                        }
                        ageMatch = TestAgeForTrigger(patient, trigger);
                        genderMatch = TestGenderForTrigger(patient, trigger);
                        procedureMapped = false;

                        procedureMapped = GetProcedureMapping(procedureGuid, trigger, inSO, out diagnosesMatch);

                        if (!procedureMapped)
                        {
                            // Proc not specifically mapped to DX so Test all DX
                            diagnosesMatch = DiagnosisInVisit(trigger);
                            if (diagnosesMatch)
                            {
                                break;
                            }
                        }
                        triggerFired = SetFiredFlag(diagnosesMatch == trigger.PositiveTest || proceduresWithinWindow || !genderMatch || !ageMatch, procedureMapped);
                        break;
                    }
                }
            }
            return triggerFired;
        }

        #region TestForProceduresWindow, TestAgeForTrigger, TestGenderForTrigger

        // tests for a trigger to fire based on + diagnosis and no procedures, - procedures and no diagnosis, or both +
        private ReimbursementRuleTrigger.FireTest SetFiredFlag(bool fired, bool mapped)
        {
            if (fired)
            {
                if (mapped)
                {
                    return ReimbursementRuleTrigger.FireTest.FirednMapped;
                }
                return ReimbursementRuleTrigger.FireTest.FirednNotMapped;
            }
            else
            {
                if (mapped)
                {
                    return ReimbursementRuleTrigger.FireTest.NotFirednMapped;
                }
                return ReimbursementRuleTrigger.FireTest.NotFirednNotMapped;
            }
        }

        /// <summary>
        /// Returns true if any visit diagnosis is in the diagnosis range
        /// </summary>
        private bool DiagnosisInVisit(IDiagnosisSearchDefinition diagnosisSearchDefinition)
        {
            if (visit.VisitDiagnosisVisit.Count < 1)
            {
                return false;
            }
            foreach (VisitDiagnosis vd in visit.VisitDiagnosisVisit)
            {
                if (!vd.IsDelete && vd.IsInRange(diagnosisSearchDefinition))
                {
                    return true;
                }
            }
            return false;
        }

        private bool GetProcedureMapping(Guid procedureGuid, ReimbursementRuleTrigger trigger, bool useSO, out bool diagnosisInVisit)
        {
            bool procedureMapped = false;
            diagnosisInVisit = false;
            if (useSO)
            {
                // test against the DX's linked to this procedure
                foreach (VisitProcedure vp in visit.VisitProcedureVisit)
                {
                    if (!vp.IsPerformed)
                    {
                        if (vp.ProcedureUid.Equals(procedureGuid))
                        {
                            if (vp.VisitProcedureDiagnosisVisitProcedure == null || vp.VisitProcedureDiagnosisVisitProcedure.Count <= 0)
                            {
                                break;
                            }
                            foreach (VisitProcedureDiagnosis vpd in vp.VisitProcedureDiagnosisVisitProcedure)
                            {
                                if (vpd.DisplayOrder != 0)
                                {
                                    procedureMapped = true;
                                    diagnosisInVisit = TestForMatchToRule(trigger, vpd.VisitDiagnosis);
                                    if (diagnosisInVisit)
                                    {
                                        break;
                                    }
                                }
                            }
                            break;
                        }
                    }
                }
            }
            else
            {
                // test against the DX's linked to this performed procedure
                foreach (VisitProcedure vp in visit.VisitProcedureVisit)
                {
                    if (vp.IsPerformed)
                    {
                        if (vp.ProcedureUid.Equals(procedureGuid))
                        {
                            if (vp.VisitProcedureDiagnosisVisitProcedure == null || vp.VisitProcedureDiagnosisVisitProcedure.Count <= 0)
                            {
                                break;
                            }
                            foreach (VisitProcedureDiagnosis vpd in vp.VisitProcedureDiagnosisVisitProcedure)
                            {
                                if (vpd.DisplayOrder != 0)
                                {
                                    procedureMapped = true;
                                    diagnosisInVisit = TestForMatchToRule(trigger, vpd.VisitDiagnosis);
                                    if (diagnosisInVisit)
                                    {
                                        break;
                                    }
                                }
                            }
                            break;
                        }
                    }
                }
            }
            return procedureMapped;
        }

        private bool TestForMatchToRule(ReimbursementRuleTrigger trigger, IDiagnosis mappedDiagnosis)
        {
            // If we have a match to the RuleTrigger ranges
            if (mappedDiagnosis.IsInRange(trigger))
            {
                return true;
            }
            return false;
        }

        private bool ProcedureWithinWindow(string procedureCode, int withinDays)
        {
            TimeSpan days = new TimeSpan(withinDays, 0, 0, 0);
            DateTime windowStartDate;
            DateTime test = DateTime.Today;
            test = test.ToUniversalTime();
            windowStartDate = test.Subtract(days);
            ViewResultTrackingFactory trackFactory = new ViewResultTrackingFactory(objectContext);
            FetchSpecification spec = new FetchSpecification();
            spec.SortOrderings = new PropertyComparer[] { new PropertyComparer("OrderDateTime", SortDirection.Descending) };
            spec.Qualifier = Qualifier.Format("PatientUid = {0} and CPT = {1} and (OrderType = 'SO' or OrderType = 'SP')", visit.PatientUid, procedureCode);
            IEntityObjectList<ViewResultTracking> vrt = trackFactory.Find(spec);
            if (vrt != null && vrt.Count > 0)
            {
                foreach (ViewResultTracking track in vrt)
                {
                    if (DateTime.Compare(windowStartDate, track.OrderDate) <= 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private bool TestAgeForTrigger(Patient patient, ReimbursementRuleTrigger trigger)
        {
            bool matchesAgeRange1 = true;
            bool matchesAgeRange2 = true;
            if (!trigger.IsDBNullValue("AgeRangeFrom"))
            {
                matchesAgeRange1 = patient.Person.AgeInYears >= trigger.AgeRangeFrom;
            }
            if (!trigger.IsDBNullValue("AgeRangeTo"))
            {
                matchesAgeRange2 = patient.Person.AgeInYears <= trigger.AgeRangeTo;
            }
            return matchesAgeRange1 && matchesAgeRange2;
        }

        private bool TestGenderForTrigger(Patient patient, ReimbursementRuleTrigger trigger)
        {
            bool matchesGender = true;
            if (!trigger.IsDBNullValue("GenderUid"))
            {
                matchesGender = patient.Person.GenderUid.Equals(trigger.GenderUid);
            }
            return matchesGender;
        }
        #endregion TestForProceduresWindow, TestAgeForTrigger, TestGenderForTrigger

        #endregion private methods do not edit
    }
}
