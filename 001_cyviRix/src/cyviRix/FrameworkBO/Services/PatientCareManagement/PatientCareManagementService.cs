/*
 * Builds an auto-created superbill for one patient and one billing month from the patient's care
 * management definitions. ProcessCcmCpo turns a yyyymm month into a date, loads the patient in a
 * sibling context, adjusts for a death date, and hands a CCMCPOFinancialNote to the builder for
 * the requested care type. Each builder picks the first matching definition, then fills in the
 * claiming and rendering provider, the service site, the financial center, the ordered diagnoses
 * and a procedure. Failures come back as false plus a warning string rather than as exceptions.
 * After a builder succeeds, the note is processed and saved, CCM superbills are re-statused
 * against the patient record, a dating command runs, and an audit entry is written.
 */
using cyviRix.Framework.Reporting;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.Interfaces;
using cyviRix.Prm.BusinessObject.NonEntityObjects.Financials;
using Neo.Core;
using Neo.Core.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using Neo.Database;
using cyviRix.FrameworkBO.Repositories.ProductParameters;
using cyviRix.FrameworkBO.Repositories.Models;

namespace cyviRix.FrameworkBO.Services.PatientCareManagement
{
    using PatientCareManagement = cyviRix.Prm.BusinessObject.PatientCareManagement;

    /// <summary>
    /// Has only static methods and no fields, so calls share no state except the ObjectContext
    /// instances passed into them.
    /// </summary>
    public class PatientCareManagementService
    {
        /// <summary>
        /// The switch matches exactly and is case-sensitive, so "ccm", a padded code or null all
        /// fall through to Guid.Empty. Callers must treat Guid.Empty as an unknown care type.
        /// </summary>
        public static Guid GetCareTypeUid(string careType)
        {
            switch (careType)
            {
                case "CCM":
                    return SystemGuid.ChronicCareManagementType;
                case "CPO":
                    return SystemGuid.CarePlanOversightType;
                case "BHI":
                    return SystemGuid.BehavioralHealthIntegrationType;
                case "APCM":
                    return SystemGuid.CareManagementAPCMType;
                case "GUIDE":
                    return SystemGuid.CareManagementGUIDEType;
                // Guid.Empty is the only signal that the code was not recognised.
                default:
                    return Guid.Empty;
            }
        }

        /// <summary>
        /// Returns true if any insurance plan linked to an account period that is active right now
        /// is eligible. Eligibility comes from the carrier when the plan's
        /// UseCarrierEligibleCCM_CPO is set, and from the plan's own EligibleCCM_CPO otherwise. A
        /// patient that cannot be found gives false.
        /// </summary>
        public static bool InsuranceHasCcmPayer(ObjectContext objectContext, Guid patientUid)
        {
            // The patient graph is read through a sibling context created here and disposed when
            // the using block ends.
            using (var insuranceContext = objectContext.CreateSiblingContext())
            {
                // The ObjectContextUnloadType scope is opened on the caller's context for the
                // plan, carrier and account period types, and it is disposed before the sibling
                // context.
                using (new ObjectContextUnloadType(objectContext, typeof(InsurancePlan), typeof(InsuranceCarrier), typeof(AccountPeriod)))
                {
                    // The parameter is treated as the patient key; callers in this class pass the
                    // patient's PersonUid here.
                    var p = new PatientFactory(insuranceContext).FindObject(patientUid);
                    if (p == null)
                    {
                        return false;
                    }
                    // The walk goes person, then each account person, then its account periods,
                    // then the insurance links of each period.
                    var acctPersons = p.Person.AccountPerson;
                    foreach (var ap in acctPersons)
                    {
                        var accountPeriodRelation = ap.AccountPeriodAccount;
                        foreach (var ape in ap.AccountPeriodAccount)
                        {
                            // A null effective date counts as already started and a null
                            // expiration date as open-ended. Expiration is exclusive against the
                            // current clock time, so a period whose expiration is earlier today is
                            // already inactive.
                            var ok = (ape.EffectiveDate == NeoDate.Null || ape.EffectiveDate <= DateTime.Now) && (ape.ExpirationDate == NeoDate.Null || ape.ExpirationDate > DateTime.Now);
                            if (ok)
                            {
                                var accountInsuranceRelation = ape.AccountInsuranceAccountPeriod;
                                foreach (var ai in accountInsuranceRelation)
                                {
                                    var insurancePlan = ai.PersonInsurancePlan.InsurancePlan;
                                    // Two-level rule: when the plan defers to its carrier, the
                                    // plan's own flag is ignored, even if it is true.
                                    if (insurancePlan.UseCarrierEligibleCCM_CPO)
                                    {
                                        var insuranceCarrier = ai.PersonInsurancePlan.InsurancePlan.InsuranceCarrier;
                                        if (insuranceCarrier.EligibleCCM_CPO)
                                        {
                                            // The first eligible plan ends the whole search, so
                                            // the order of accounts and periods does not change
                                            // the result.
                                            return true;
                                        }
                                    }
                                    else if (insurancePlan.EligibleCCM_CPO)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                    // Reached when the person has no accounts, no period active now, or no
                    // eligible plan on any active period.
                    return false;
                }
            }
        }

        /// <summary>
        /// Same walk and active-period test as InsuranceHasCcmPayer, but it reads the APCM flags,
        /// UseCarrierEligibleAPCM and EligibleAPCM, on the plan and carrier.
        /// </summary>
        public static bool InsuranceHasAPCMPayer(ObjectContext objectContext, Guid patientUid)
        {
            using (var insuranceContext = objectContext.CreateSiblingContext())
            {
                using (new ObjectContextUnloadType(objectContext, typeof(InsurancePlan), typeof(InsuranceCarrier), typeof(AccountPeriod)))
                {
                    var p = new PatientFactory(insuranceContext).FindObject(patientUid);
                    if (p == null)
                    {
                        return false;
                    }
                    var acctPersons = p.Person.AccountPerson;
                    foreach (var ap in acctPersons)
                    {
                        var accountPeriodRelation = ap.AccountPeriodAccount;
                        foreach (var ape in ap.AccountPeriodAccount)
                        {
                            // Same window rule as the CCM check: null dates are open, and the
                            // expiration must still be after the current time.
                            var ok = (ape.EffectiveDate == NeoDate.Null || ape.EffectiveDate <= DateTime.Now) && (ape.ExpirationDate == NeoDate.Null || ape.ExpirationDate > DateTime.Now);
                            if (ok)
                            {
                                var accountInsuranceRelation = ape.AccountInsuranceAccountPeriod;
                                foreach (var ai in accountInsuranceRelation)
                                {
                                    var insurancePlan = ai.PersonInsurancePlan.InsurancePlan;
                                    // When the plan defers to its carrier, only the carrier's
                                    // EligibleAPCM decides the result.
                                    if (insurancePlan.UseCarrierEligibleAPCM)
                                    {
                                        var insuranceCarrier = ai.PersonInsurancePlan.InsurancePlan.InsuranceCarrier;
                                        if (insuranceCarrier.EligibleAPCM)
                                        {
                                            return true;
                                        }
                                    }
                                    else if (insurancePlan.EligibleAPCM)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Unlike the flag-based checks, a plan counts as a GUIDE payer only if its
        /// InsurancePlanUid appears as FindTableFromItemUid on a MapItem in the default GUIDE
        /// mapping.
        /// </summary>
        public static bool InsuranceHasGUIDEPayer(ObjectContext objectContext, Guid patientUid)
        {
            using (var insuranceContext = objectContext.CreateSiblingContext())
            {
                // MapItem is added to the unloaded types here because this method also reads
                // mapping items.
                using (new ObjectContextUnloadType(objectContext, typeof(InsurancePlan), typeof(InsuranceCarrier), typeof(AccountPeriod), typeof(MapItem)))
                {
                    // The mapping items are fetched through the caller's objectContext, not the
                    // sibling context that loads the patient.
                    var mapItemFetchSpec = new FetchSpecification<MapItem>(objectContext);
                    mapItemFetchSpec.Qualifier = Qualifier.Format("MapSourceUid = {0}", SystemGuid.CareManagementGUIDEDefaultMapping);
                    var planCarrierMappingItems = objectContext.GetObjects(mapItemFetchSpec);
                    // With no mapping rows, no plan can ever match, so the method returns false
                    // before loading the patient.
                    if (planCarrierMappingItems.Count == 0)
                    {
                        return false;
                    }

                    // The patient is only loaded once at least one mapping row exists.
                    var p = new PatientFactory(insuranceContext).FindObject(patientUid);
                    if (p == null)
                    {
                        return false;
                    }
                    var acctPersons = p.Person.AccountPerson;
                    foreach (var ap in acctPersons)
                    {
                        var accountPeriodRelation = ap.AccountPeriodAccount;
                        foreach (var ape in ap.AccountPeriodAccount)
                        {
                            // Same active-now window as the other payer checks.
                            var ok = (ape.EffectiveDate == NeoDate.Null || ape.EffectiveDate <= DateTime.Now) && (ape.ExpirationDate == NeoDate.Null || ape.ExpirationDate > DateTime.Now);
                            if (ok)
                            {
                                var accountInsuranceRelation = ape.AccountInsuranceAccountPeriod;
                                foreach (var ai in accountInsuranceRelation)
                                {
                                    var insurancePlan = ai.PersonInsurancePlan.InsurancePlan;
                                    // Each active plan is compared with every mapping item, so the
                                    // cost grows with plans times mapping rows.
                                    foreach (var planCarrierMappingItem in planCarrierMappingItems)
                                    {
                                        // Items that are not MapItem instances are skipped rather
                                        // than failing the check.
                                        var mapItem = planCarrierMappingItem as MapItem;
                                        if (mapItem == null)
                                        {
                                            continue;
                                        }
                                        // The first plan whose Guid equals a mapping item's
                                        // FindTableFromItemUid returns true at once.
                                        if (insurancePlan.InsurancePlanUid == mapItem.FindTableFromItemUid)
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Fills the note from the first APCM definition that is effective by the bill month, not
        /// expired before the month starts, and accepted. Payer eligibility is checked first, and a
        /// missing diagnosis or procedure code fails the whole build. The note's diagnosis and
        /// procedure lists are assigned only after every check passes.
        /// </summary>
        public static bool CreateAPCM(ObjectContext objectContext, CCMCPOFinancialNote financialNote, Patient patient, DateTime billMonth, bool isComplex, out string warning)
        {
            warning = string.Empty;
            var subscript = 0;
            // SortedDictionary keys are subscripts starting at 0, so the note's diagnoses keep the
            // order they were added in.
            var patientDiagnosisList = new SortedDictionary<int, IFinancialNoteDiagnosis>();
            var procedureList = new SortedDictionary<int, IFinancialNoteProcedure>();
            var hasApcm = false;
            using (new ObjectContextUnloadType(objectContext, typeof(Superbill), typeof(ListProcedure), typeof(Patient), typeof(PatientCareManagement)))
            {
                // The payer check runs before any definition is looked at, so a patient without an
                // eligible APCM payer gets this warning even if a valid definition exists.
                if (!InsuranceHasAPCMPayer(objectContext, patient.PersonUid))
                {
                    warning = "For " + patient.Person.FullName + ", no active APCM payers.";
                    return false;
                }
                foreach (var ccm in patient.PatientCareManagementPatient)
                {
                    // Definitions with a database-null effective date are skipped here, before any
                    // date arithmetic.
                    if (!ccm.IsDBNullValue(PatientCareManagement.ColumnNames.EFFECTIVE_DATE) && ccm.CareTypeUid == SystemGuid.CareManagementAPCMType)
                    {
                        // Moves the effective date back to the 1st of its month, so a definition
                        // starting on the 15th still qualifies for a bill month anywhere in that
                        // month.
                        var effectiveDate = DateTime.Parse(ccm.EffectiveDate.Month + "/01/" + ccm.EffectiveDate.Year);
                        // Normalises billMonth to the 1st for the expiration test. For example,
                        // with billMonth on the 20th after a death adjustment, an expiration on
                        // the 5th of the same month still passes, because the 5th is on or after
                        // the 1st.
                        var billMonthStart = new DateTime(billMonth.Year, billMonth.Month, 1);
                        if (ccm.CareTypeUid == SystemGuid.CareManagementAPCMType)
                        {
                            // A DateTime.MinValue effective date counts as always started.
                            if (ccm.EffectiveDate == DateTime.MinValue || effectiveDate <= billMonth)
                            {
                                // A DateTime.MinValue expiration counts as never expiring; any
                                // other expiration must fall on or after the 1st of the bill
                                // month.
                                if (ccm.ExpirationDate == DateTime.MinValue || ccm.ExpirationDate >= billMonthStart)
                                {
                                    // Definitions that are not accepted are passed over silently,
                                    // so if none is accepted, the build ends with the
                                    // no-definition warning below.
                                    if (ccm.StatusUid == SystemGuid.CareManagementsStatusAccepted)
                                    {
                                        hasApcm = true;
                                        // Both the claiming and the rendering provider come from
                                        // the definition's provider.
                                        financialNote.ClaimingProviderUid = ccm.ProviderUid;
                                        financialNote.RenderingProviderUid = ccm.ProviderUid;
                                        // Runs the LoadPatientCareManagement query for this
                                        // definition's Guid before its provider, patient and
                                        // diagnosis relations are read below.
                                        objectContext.GetObjects("LoadPatientCareManagement", new object[] { "@guid", ccm.PatientCareManagementUid });
                                        var provider = new ProviderFactory(objectContext).FindObject(ccm.ProviderUid);
                                        // The service site is resolved in order: first the
                                        // provider's default service site, then the patient's own
                                        // service site. Whichever site is chosen must have a
                                        // financial center, or the build fails.
                                        if (provider != null && provider.DefaultServiceSiteUid != Guid.Empty)
                                        {
                                            // ServiceSiteUid is set before the financial center
                                            // check, so a failure below leaves it set on the note.
                                            financialNote.ServiceSiteUid = provider.DefaultServiceSiteUid;
                                            var serviceSite = new ListServiceSiteFactory(objectContext).FindObject(provider.DefaultServiceSiteUid);
                                            // A missing site record and a site without a financial
                                            // center both give the same failure.
                                            if (serviceSite != null && serviceSite.FinancialCenterUid != Guid.Empty)
                                            {
                                                financialNote.FinancialCenterUid = serviceSite.FinancialCenterUid;
                                            }
                                            else
                                            {
                                                var provPerson = new PersonFactory(objectContext).FindObject(provider.PersonUid);
                                                warning = "For " + patient.Person.FullName + ", cannot proceed because their default service site does not have a financial center configured.";
                                                return false;
                                            }
                                        }
                                        else if (ccm.PatientUid != Guid.Empty && ccm.Patient.ServiceSiteUid != Guid.Empty)
                                        {
                                            // Fallback used when the provider is missing or has no
                                            // default site but the patient has a service site.
                                            financialNote.ServiceSiteUid = ccm.Patient.ServiceSiteUid;
                                            var serviceSite = new ListServiceSiteFactory(objectContext).FindObject(ccm.Patient.ServiceSiteUid);
                                            if (serviceSite != null && serviceSite.FinancialCenterUid != Guid.Empty)
                                            {
                                                financialNote.FinancialCenterUid = serviceSite.FinancialCenterUid;
                                            }
                                            else
                                            {
                                                var patientPerson = new PersonFactory(objectContext).FindObject(ccm.Patient.PersonUid);
                                                warning = "For " + patient.Person.FullName + ", cannot proceed because their service site does not have a financial center configured.";
                                                return false;
                                            }
                                        }
                                        else
                                        {
                                            // Reached only when neither the provider's default
                                            // site nor the patient's site is available; a null
                                            // provider gets its own message.
                                            if (provider == null)
                                            {
                                                warning = "Cannot proceed because there is no provider in the Care Management Definition.";
                                                return false;
                                            }
                                            var provPerson = new PersonFactory(objectContext).FindObject(provider.PersonUid);
                                            warning = "For " + patient.Person.FullName + ", cannot proceed because the provider does not have a default service site.";
                                            return false;
                                        }
                                        // Diagnoses are taken in DisplayOrder and numbered from
                                        // the running subscript, so the first displayed diagnosis
                                        // gets key 0.
                                        var relationship = ccm.RelPatientCareManagementDiagnosisPatientCareManagement.OrderBy(x => x.DisplayOrder);
                                        foreach (var relationshipItem in relationship)
                                        {
                                            // SortedDictionary.Add would throw on a repeated key;
                                            // the loop breaks after the first qualifying
                                            // definition, so the subscripts stay unique.
                                            patientDiagnosisList.Add(subscript, relationshipItem);
                                            subscript++;
                                        }
                                        // The ExternalID of the definition's APCMLevel is used
                                        // directly as the procedure code to look up; a missing
                                        // level gives an empty string.
                                        var apcmLevel = ccm.APCMLevel != null ? ccm.APCMLevel.ExternalID : "";
                                        if (!string.IsNullOrEmpty(apcmLevel))
                                        {
                                            // Looks up procedures by exact code; when several
                                            // match, the first one returned is used.
                                            var foundProcedures = new ListProcedureFactory(objectContext).Find("Code={0}", apcmLevel);
                                            if (foundProcedures != null && foundProcedures.Count > 0)
                                            {
                                                // The procedure is built with the number of
                                                // collected diagnoses, a zero decimal and 1 as its
                                                // remaining arguments.
                                                var fnp = new CCMCPOFinancialNoteProcedure(financialNote, foundProcedures[0], patientDiagnosisList.Count, decimal.Zero, 1);
                                                // The procedure's charge date is copied from the
                                                // note, which ProcessCcmCpo set earlier, including
                                                // any death-date adjustment.
                                                fnp.ChargeDate = financialNote.ChargeDate;
                                                procedureList.Add(0, fnp);
                                                // The break leaves the definition loop, so only the
                                                // first qualifying accepted definition contributes a
                                                // procedure and diagnoses.
                                                break;
                                            }
                                            else
                                            {
                                                warning = patient.Person.FullName + ":  Procedure code " + apcmLevel + " not found.";
                                                return false;
                                            }
                                        }
                                        else
                                        {
                                            warning = patient.Person.FullName + ": Cannot create superbill. APCM level is required.";
                                            return false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Still false if no APCM definition passed the date window and the acceptance
                // test.
                if (!hasApcm)
                {
                    warning = patient.Person.FullName + ":  no APCM definition is effective/accepted on this date for this patient.";
                    return false;
                }
                // An accepted definition with no linked diagnoses fails here, even though a
                // procedure was found.
                if (patientDiagnosisList.Count < 1)
                {
                    warning = patient.Person.FullName + ":  Minimum of one diagnoses is required on APCM definition.";
                    return false;
                }
                // The lists are assigned only on success, but provider, site and financial center
                // fields may already have been written to the note on earlier failure paths.
                financialNote.DiagnosisList = patientDiagnosisList;
                financialNote.ProcedureList = procedureList;
            }
            return true;
        }

        /// <summary>
        /// Builds a GUIDE note in the same shape as the APCM builder, with three differences. The
        /// acceptance test runs after a definition matches and fails the build instead of skipping
        /// it. Expiration is compared with billMonth itself rather than the month start. The care
        /// management query runs once, before the loop. The procedure code comes from the
        /// definition's APCMLevel ExternalID.
        /// </summary>
        public static bool CreateGUIDE(ObjectContext objectContext, CCMCPOFinancialNote financialNote, Patient patient, DateTime billMonth, bool isComplex, out string warning)
        {
            warning = string.Empty;
            var subscript = 0;
            var patientDiagnosisList = new SortedDictionary<int, IFinancialNoteDiagnosis>();
            var procedureList = new SortedDictionary<int, IFinancialNoteProcedure>();
            var hasGUIDE = false;
            using (new ObjectContextUnloadType(objectContext, typeof(Superbill), typeof(ListProcedure), typeof(Patient), typeof(PatientCareManagement)))
            {
                // GUIDE payer eligibility depends on the GUIDE mapping table, not on plan or
                // carrier flags.
                if (!InsuranceHasGUIDEPayer(objectContext, patient.PersonUid))
                {
                    warning = "For " + patient.Person.FullName + ", no active GUIDE payers.";
                    return false;
                }

                // The LoadPatientCareManagement query is run once, keyed by the first definition
                // in the patient's list, before the loop reads the definitions.
                objectContext.GetObjects("LoadPatientCareManagement", new object[] { "@guid", patient.PatientCareManagementPatient[0].PatientCareManagementUid });

                foreach (var ccm in patient.PatientCareManagementPatient)
                {
                    // Database-null effective dates are skipped, as in the APCM builder.
                    if (!ccm.IsDBNullValue(PatientCareManagement.ColumnNames.EFFECTIVE_DATE) && ccm.CareTypeUid == SystemGuid.CareManagementGUIDEType)
                    {
                        var effectiveDate = DateTime.Parse(ccm.EffectiveDate.Month + "/01/" + ccm.EffectiveDate.Year);
                        if (ccm.CareTypeUid == SystemGuid.CareManagementGUIDEType)
                        {
                            // The effective date is truncated to the 1st of its month, so a
                            // mid-month start qualifies for that whole month.
                            if (ccm.EffectiveDate == DateTime.MinValue || effectiveDate <= billMonth)
                            {
                                // Expiration is compared with billMonth, which ProcessCcmCpo
                                // normally sets to the 1st, so an expiration on any day of the
                                // bill month still passes.
                                if (ccm.ExpirationDate == DateTime.MinValue || ccm.ExpirationDate >= billMonth)
                                {
                                    hasGUIDE = true;
                                    financialNote.ClaimingProviderUid = ccm.ProviderUid;
                                    financialNote.RenderingProviderUid = ccm.ProviderUid;
                                    // A matching definition that is not accepted stops the build.
                                    // The provider fields have already been set on the note by
                                    // this point.
                                    if (ccm.StatusUid != SystemGuid.CareManagementsStatusAccepted)
                                    {
                                        warning = "For " + patient.Person.FullName + ", unable to create superbill, patient is not accepted into GUIDE. ";
                                        return false;
                                    }
                                    // Service site resolution follows the same provider-default,
                                    // then patient-site order as the other builders.
                                    var provider = new ProviderFactory(objectContext).FindObject(ccm.ProviderUid);
                                    if (provider != null && provider.DefaultServiceSiteUid != Guid.Empty)
                                    {
                                        financialNote.ServiceSiteUid = provider.DefaultServiceSiteUid;
                                        var serviceSite = new ListServiceSiteFactory(objectContext).FindObject(provider.DefaultServiceSiteUid);
                                        if (serviceSite != null && serviceSite.FinancialCenterUid != Guid.Empty)
                                        {
                                            financialNote.FinancialCenterUid = serviceSite.FinancialCenterUid;
                                        }
                                        else
                                        {
                                            var provPerson = new PersonFactory(objectContext).FindObject(provider.PersonUid);
                                            warning = "For " + patient.Person.FullName + ", cannot proceed because their default service site does not have a financial center configured.";
                                            return false;
                                        }
                                    }
                                    else if (ccm.PatientUid != Guid.Empty && ccm.Patient.ServiceSiteUid != Guid.Empty)
                                    {
                                        financialNote.ServiceSiteUid = ccm.Patient.ServiceSiteUid;
                                        var serviceSite = new ListServiceSiteFactory(objectContext).FindObject(ccm.Patient.ServiceSiteUid);
                                        if (serviceSite != null && serviceSite.FinancialCenterUid != Guid.Empty)
                                        {
                                            financialNote.FinancialCenterUid = serviceSite.FinancialCenterUid;
                                        }
                                        else
                                        {
                                            var patientPerson = new PersonFactory(objectContext).FindObject(ccm.Patient.PersonUid);
                                            warning = "For " + patient.Person.FullName + ", cannot proceed because their service site does not have a financial center configured.";
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        if (provider == null)
                                        {
                                            warning = "Cannot proceed because there is no provider in the Care Management Definition.";
                                            return false;
                                        }
                                        var provPerson = new PersonFactory(objectContext).FindObject(provider.PersonUid);
                                        warning = "For " + patient.Person.FullName + ", cannot proceed because the provider does not have a default service site.";
                                        return false;
                                    }
                                    // Diagnoses are ordered by DisplayOrder and keyed from 0.
                                    var relationship = ccm.RelPatientCareManagementDiagnosisPatientCareManagement.OrderBy(x => x.DisplayOrder);
                                    foreach (var relationshipItem in relationship)
                                    {
                                        patientDiagnosisList.Add(subscript, relationshipItem);
                                        subscript++;
                                    }
                                    // The patient tier is read from the same APCMLevel relation
                                    // that the APCM builder uses.
                                    var patientTier = ccm.APCMLevel != null ? ccm.APCMLevel.ExternalID : "";
                                    if (!string.IsNullOrEmpty(patientTier))
                                    {
                                        // Exact code lookup; the first match is used.
                                        var foundProcedures = new ListProcedureFactory(objectContext).Find("Code={0}", patientTier);
                                        if (foundProcedures != null && foundProcedures.Count > 0)
                                        {
                                            var fnp = new CCMCPOFinancialNoteProcedure(financialNote, foundProcedures[0], patientDiagnosisList.Count, decimal.Zero, 1);
                                            procedureList.Add(0, fnp);
                                            // Only the first matching definition is used.
                                            break;
                                        }
                                        else
                                        {
                                            warning = patient.Person.FullName + ":  Procedure code " + patientTier + " not found.";
                                            return false;
                                        }

                                    }
                                    else
                                    {
                                        warning = patient.Person.FullName + ": Cannot create superbill. Patient Tier is required.";
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }
                // False when no GUIDE definition passed the date window.
                if (!hasGUIDE)
                {
                    warning = patient.Person.FullName + ":  no GUIDE definition is effective on this date for this patient.";
                    return false;
                }
                // At least one diagnosis is required before the lists are assigned.
                if (patientDiagnosisList.Count < 1)
                {
                    warning = patient.Person.FullName + ":  Minimum of one diagnoses is required on APCM definition.";
                    return false;
                }
                // The lists are assigned only after every check has passed.
                financialNote.DiagnosisList = patientDiagnosisList;
                financialNote.ProcedureList = procedureList;
            }
            return true;
        }

        /// <summary>
        /// Uses the first CCM definition whose window covers the bill month, without a payer or
        /// acceptance check. At least two diagnoses are required. Procedure selection is handed to
        /// CCMCPOReview through CCMReviewProcedureRuleProcessor, using the minute counts, the
        /// complexity flag and the bill month. The queries below run before the definitions are
        /// read.
        /// </summary>
        public static bool CreateCCM(ObjectContext objectContext, CCMCPOFinancialNote financialNote, Patient patient, DateTime billMonth, int minutes, int providerMinutes, bool isComplex, out string warning)
        {
            warning = string.Empty;
            var subscript = 0;
            var patientDiagnosisList = new SortedDictionary<int, IFinancialNoteDiagnosis>();
            var hasCCM = false;

            // Hard reload diagnoses to get edits made on Patient Record

            objectContext.GetObjects("LoadPatientProblemDiagnosisHistory", new object[] { "@PatientUid", patient.PersonUid });

            // Hard reload care management. There can be multiple care types
            objectContext.GetObjects("LoadPatientCareManagement", new object[] { "@guid", patient.PatientCareManagementPatient[0].PatientCareManagementUid });
            var dict = new Dictionary<PatientProblemDiagnosisHistory, RelPatientCareManagementDiagnosis>();


            // Definitions are read in the order of the patient's collection after the reload
            // above.
            foreach (var ccm in patient.PatientCareManagementPatient)
            {
                // Definitions with a database-null effective date never qualify.
                if (!ccm.IsDBNullValue(PatientCareManagement.ColumnNames.EFFECTIVE_DATE))
                {
                    // The effective date is truncated to the 1st of its month, as in the other
                    // builders.
                    var effectiveDate = DateTime.Parse(ccm.EffectiveDate.Month + "/01/" + ccm.EffectiveDate.Year);
                    if (ccm.CareTypeUid == SystemGuid.ChronicCareManagementType)
                    {
                        if (ccm.EffectiveDate == DateTime.MinValue || effectiveDate <= billMonth)
                        {
                            // Expiration is compared with billMonth, which is normally the 1st of
                            // the month.
                            if (ccm.ExpirationDate == DateTime.MinValue || ccm.ExpirationDate >= billMonth)
                            {
                                hasCCM = true;
                                financialNote.ClaimingProviderUid = ccm.ProviderUid;
                                financialNote.RenderingProviderUid = ccm.ProviderUid;
                                
                                // The provider lookup uses the definition's ProviderUid, the same
                                // value stored as the claiming provider.
                                var provider = new ProviderFactory(objectContext).FindObject(ccm.ProviderUid);
                                if (provider != null && provider.DefaultServiceSiteUid != Guid.Empty)
                                {
                                    financialNote.ServiceSiteUid = provider.DefaultServiceSiteUid;
                                    var serviceSite = new ListServiceSiteFactory(objectContext).FindObject(provider.DefaultServiceSiteUid);
                                    if (serviceSite != null && serviceSite.FinancialCenterUid != Guid.Empty)
                                    {
                                        financialNote.FinancialCenterUid = serviceSite.FinancialCenterUid;
                                    }
                                    else
                                    {
                                        var provPerson = new PersonFactory(objectContext).FindObject(provider.PersonUid);
                                        // Here the warning names the provider's person rather than
                                        // the patient.
                                        warning = "For " + provPerson.FullName + ", cannot proceed because their default service site does not have a financial center configured.";
                                        return false;
                                    }
                                }
                                else if (ccm.PatientUid != Guid.Empty && ccm.Patient.ServiceSiteUid != Guid.Empty)
                                {
                                    // Fallback to the patient's own service site when the provider
                                    // has none.
                                    financialNote.ServiceSiteUid = ccm.Patient.ServiceSiteUid;
                                    var serviceSite = new ListServiceSiteFactory(objectContext).FindObject(ccm.Patient.ServiceSiteUid);
                                    if (serviceSite != null && serviceSite.FinancialCenterUid != Guid.Empty)
                                    {
                                        financialNote.FinancialCenterUid = serviceSite.FinancialCenterUid;
                                    }
                                    else
                                    {
                                        var patientPerson = new PersonFactory(objectContext).FindObject(ccm.Patient.PersonUid);
                                        // The warning names the patient's person, looked up
                                        // through the definition's patient.
                                        warning = "For " + patientPerson.FullName + ", cannot proceed because their service site does not have a financial center configured.";
                                        return false;
                                    }
                                }
                                else
                                {
                                    // Reached when neither the provider's default site nor the
                                    // patient's site is available.
                                    if (provider == null)
                                    {
                                        warning = "Cannot proceed because there is no provider in the Care Management Definition.";
                                        return false;
                                    }
                                    var provPerson = new PersonFactory(objectContext).FindObject(provider.PersonUid);
                                    warning = "For " + provPerson.FullName + ", cannot proceed because the provider does not have a default service site.";
                                    return false;
                                }

                                // Diagnoses are ordered by DisplayOrder and keyed from 0.
                                var relationship = ccm.RelPatientCareManagementDiagnosisPatientCareManagement.OrderBy(x => x.DisplayOrder);
                                foreach (var relationshipItem in relationship)
                                {
                                    patientDiagnosisList.Add(subscript, relationshipItem);
                                    subscript++;
                                }
                                // Stops at the first definition whose window matches; later CCM
                                // definitions are ignored.
                                break;
                            }
                        }
                    }
                }
            }
            // False when no CCM definition passed the date window.
            if (!hasCCM)
            {
                warning = patient.Person.FullName + ":  no CCM definition is effective on this date for this patient.";
                return false;
            }
            // The CCM minimum is two diagnoses; a definition with one linked diagnosis fails here.
            if (patientDiagnosisList.Count < 2)
            {
                warning = patient.Person.FullName + ":  Minimum of two diagnoses required on CCM definition for this patient.";
                return false;
            }

            // The diagnosis list must be on the note before the review call, which receives the
            // note.
            financialNote.DiagnosisList = patientDiagnosisList;

            // No procedure list is assigned in this method; the procedure side is left to the
            // review call, which gets the note, the minutes and the bill month.
            var ruleProcessor = new CCMReviewProcedureRuleProcessor();
            // The review's warning is written into the same out parameter, and on failure it is
            // prefixed with the patient's name.
            if (!ruleProcessor.Review(objectContext, isComplex, minutes, providerMinutes, financialNote, billMonth, out warning))
            {
                warning = patient.Person.FullName + ": " + warning;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Picks the first CPO definition whose window covers the bill month. The service site
        /// comes from the providerUid argument's provider, while the claiming and rendering
        /// provider come from the definition. The procedure code depends on the definition's
        /// medical services provider type: "G0182" for the hospice type and "G0181" for the in-home
        /// type. Any other type fails. Diagnoses are taken in collection order, not DisplayOrder.
        /// </summary>
        public static bool CreateCPO(CCMCPOFinancialNote financialNote, Patient patient, Guid providerUid, DateTime billMonth, ObjectContext objectContext, out string warning)
        {
            warning = string.Empty;
            var subscript = 0;
            var patientDiagnosisList = new SortedDictionary<int, IFinancialNoteDiagnosis>();

            // Stays Guid.Empty when no definition matches or the matching one has no
            // MedicalServicesProvider, which leads to the hospice-or-in-home failure below.
            var cpoMedicalProviderTypeUid = Guid.Empty;
            foreach (var cpo in patient.PatientCareManagementPatient)
            {
                // Computed for every definition, before the care type test.
                var effectiveDate = DateTime.Parse(cpo.EffectiveDate.Month + "/01/" + cpo.EffectiveDate.Year);
                if (cpo.CareTypeUid == SystemGuid.CarePlanOversightType)
                {
                    if (cpo.EffectiveDate == DateTime.MinValue || effectiveDate <= billMonth)
                    {
                        if (cpo.ExpirationDate == DateTime.MinValue || cpo.ExpirationDate >= billMonth)
                        {
                            // A missing medical services provider leaves the type empty but does
                            // not stop the diagnosis collection.
                            if (cpo.MedicalServicesProvider != null)
                            {
                                cpoMedicalProviderTypeUid = cpo.MedicalServicesProvider.MedicalServicesTypeUid;
                            }
                            // Claiming and rendering provider come from the definition, not from
                            // the providerUid parameter.
                            financialNote.ClaimingProviderUid = cpo.ProviderUid;
                            financialNote.RenderingProviderUid = cpo.ProviderUid;

                            // The service site is taken from the provider passed in as
                            // providerUid; there is no fallback to the patient's service site.
                            var provider = new ProviderFactory(objectContext).FindObject(providerUid);
                            if (provider != null && provider.DefaultServiceSiteUid != Guid.Empty)
                            {
                                financialNote.ServiceSiteUid = provider.DefaultServiceSiteUid;
                                var serviceSite = new ListServiceSiteFactory(objectContext).FindObject(provider.DefaultServiceSiteUid);
                                if (serviceSite != null && serviceSite.FinancialCenterUid != Guid.Empty)
                                {
                                    financialNote.FinancialCenterUid = serviceSite.FinancialCenterUid;
                                }
                                else
                                {
                                    var provPerson = new PersonFactory(objectContext).FindObject(provider.PersonUid);
                                    warning = "For " + provPerson.FullName + ", cannot proceed because their default service site does not have a financial center configured.";
                                    return false;
                                }
                            }
                            else
                            {
                                // A null provider and a provider without a default site give
                                // separate messages.
                                if (provider == null)
                                {
                                    warning = "Cannot proceed because there is no provider in the Care Management Definition.";
                                    return false;
                                }
                                var provPerson = new PersonFactory(objectContext).FindObject(provider.PersonUid);
                                warning = "For " + provPerson.FullName + ", cannot proceed because the provider does not have a default service site.";
                                return false;
                            }
                            // Diagnoses keep the relation's own order; no DisplayOrder sort is
                            // applied.
                            foreach (var relationshipItem in cpo.RelPatientCareManagementDiagnosisPatientCareManagement)
                            {
                                patientDiagnosisList.Add(subscript, relationshipItem);
                                subscript++;
                            }
                            // Only the first matching CPO definition is used.
                            break;
                        }

                    }
                }
            }
            // This is the only "no definition" test: with no matching definition, zero diagnoses
            // are collected and this message is returned.
            if (patientDiagnosisList.Count < 1)
            {
                warning = patient.Person.FullName + ":  Minimum of one diagnosis required on CPO definition for this patient.";
                return false;
            }

            // The diagnoses are set on the note before the procedure check, so a procedure failure
            // leaves them assigned.
            financialNote.DiagnosisList = patientDiagnosisList;

            // Add procedure

            var procedureCode = "";
            // The code is chosen only from the medical services provider type captured above.
            if (cpoMedicalProviderTypeUid == SystemGuid.MedicalServicesProviderTypeHospice)
            {
                // Hospice
                procedureCode = "G0182";
            }
            else if (cpoMedicalProviderTypeUid == SystemGuid.MedicalServicesProviderTypeInHome)
            {
                procedureCode = "G0181";
            }
            else
            {
                // Any other type, including Guid.Empty, fails the build.
                warning = patient.Person.FullName + ":  Medical Service Provider Care Type must be Hospice or In Home.";
                return false;
            }

            var procedureList = new SortedDictionary<int, IFinancialNoteProcedure>();
            // Exact code lookup; the first match becomes the single procedure at key 0.
            var foundProcedures = new ListProcedureFactory(objectContext).Find("Code={0}", procedureCode);
            if (foundProcedures != null && foundProcedures.Count > 0)
            {
                // The same constructor arguments as the other builders: diagnosis count, zero
                // decimal and 1.
                var fnp = new CCMCPOFinancialNoteProcedure(financialNote, foundProcedures[0], patientDiagnosisList.Count, decimal.Zero, 1);
                procedureList.Add(0, fnp);
                financialNote.ProcedureList = procedureList;
            }
            else
            {
                warning = patient.Person.FullName + ":  Procedure code " + procedureCode + " not found.";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Chooses the first BHI definition in effective-date sort order whose window covers the
        /// bill month. It then resolves the provider, service site and financial center, copies the
        /// ordered diagnoses, and passes everything to BHIProcedureProcessor with the minutes and
        /// the isCOCM and isGeneral flags. No diagnosis minimum is checked here.
        /// </summary>
        public static bool CreateBHI(ObjectContext objectContext, CCMCPOFinancialNote financialNote, Patient patient, int minutes, bool isCOCM, bool isGeneral, DateTime billMonth, out string warning)
        {
            warning = string.Empty;

            // The selection loop only records the winning definition; all note updates happen
            // after it.
            var hasBhi = false;
            PatientCareManagement bhiCareManagement = null;
            // With several overlapping BHI definitions, the one that wins depends on the order
            // GetSortedList gives for the effective date column.
            foreach (var cpo in patient.PatientCareManagementPatient.GetSortedList(PatientCareManagement.ColumnNames.EFFECTIVE_DATE))
            {
                // The effective date is truncated to the 1st of its month for every definition,
                // before the care type test.
                var effectiveDate = DateTime.Parse(cpo.EffectiveDate.Month + "/01/" + cpo.EffectiveDate.Year);
                if (cpo.CareTypeUid == SystemGuid.BehavioralHealthIntegrationType)
                {
                    if (cpo.EffectiveDate == DateTime.MinValue || effectiveDate <= billMonth)
                    {
                        if (cpo.ExpirationDate == DateTime.MinValue || cpo.ExpirationDate >= billMonth)
                        {
                            // hasBhi and bhiCareManagement are set together, so after the check
                            // below the definition is never null.
                            hasBhi = true;
                            bhiCareManagement = cpo;
                            break;
                        }
                    }
                }
            }
            // False when no BHI definition passed the date window.
            if (!hasBhi)
            {
                warning = patient.Person.FullName + ":  no BHI definition is effective on this date for this patient.";
                return false;
            }
            // Both provider fields come from the selected definition.
            financialNote.ClaimingProviderUid = bhiCareManagement.ProviderUid;
            financialNote.RenderingProviderUid = bhiCareManagement.ProviderUid;

            // The same service site resolution order as the other builders: provider default site
            // first, then the patient's site.
            var provider = new ProviderFactory(objectContext).FindObject(bhiCareManagement.ProviderUid);
            if (provider != null && provider.DefaultServiceSiteUid != Guid.Empty)
            {
                financialNote.ServiceSiteUid = provider.DefaultServiceSiteUid;
                var serviceSite = new ListServiceSiteFactory(objectContext).FindObject(provider.DefaultServiceSiteUid);
                if (serviceSite != null && serviceSite.FinancialCenterUid != Guid.Empty)
                {
                    financialNote.FinancialCenterUid = serviceSite.FinancialCenterUid;
                }
                else
                {
                    var provPerson = new PersonFactory(objectContext).FindObject(provider.PersonUid);
                    warning = "For " + provPerson.FullName + ", cannot proceed because their default service site does not have a financial center configured.";
                    return false;
                }
            }
            else if (bhiCareManagement.PatientUid != Guid.Empty && bhiCareManagement.Patient.ServiceSiteUid != Guid.Empty)
            {
                // Fallback to the patient's own service site.
                financialNote.ServiceSiteUid = bhiCareManagement.Patient.ServiceSiteUid;
                var serviceSite = new ListServiceSiteFactory(objectContext).FindObject(bhiCareManagement.Patient.ServiceSiteUid);
                if (serviceSite != null && serviceSite.FinancialCenterUid != Guid.Empty)
                {
                    financialNote.FinancialCenterUid = serviceSite.FinancialCenterUid;
                }
                else
                {
                    var patientPerson = new PersonFactory(objectContext).FindObject(bhiCareManagement.Patient.PersonUid);
                    warning = "For " + patientPerson.FullName + ", cannot proceed because their service site does not have a financial center configured.";
                    return false;
                }
            }
            else
            {
                // Reached when neither site source is available.
                if (provider == null)
                {
                    warning = "Cannot proceed because there is no provider in the Care Management Definition.";
                    return false;
                }
                var provPerson = new PersonFactory(objectContext).FindObject(provider.PersonUid);
                warning = "For " + provPerson.FullName + ", cannot proceed because the provider does not have a default service site.";
                return false;
            }

            {
                // The inner braces limit the list and the subscript to this block.
                var patientDiagnosisList = new SortedDictionary<int, IFinancialNoteDiagnosis>();
                var subscript = 0;

                // Diagnoses are ordered by DisplayOrder and keyed from 0; an empty relation gives
                // an empty list rather than a failure.
                var relationship = bhiCareManagement.RelPatientCareManagementDiagnosisPatientCareManagement.OrderBy(x => x.DisplayOrder);
                foreach (var relationshipItem in relationship)
                {
                    patientDiagnosisList.Add(subscript, relationshipItem);
                    subscript++;
                }

                // The diagnoses go on the note before the procedure processor runs, because it
                // receives the note.
                financialNote.DiagnosisList = patientDiagnosisList;
            }

            // The processor gets a zero starting subscript and its own out string, which becomes
            // the warning, prefixed with the patient's name, only on failure.
            var subscriptOld = 0;
            var warningOld = "";
            var bhiProcedureProcessor = new BHIProcedureProcessor();
            if (!bhiProcedureProcessor.ProcessBHIProcedures(objectContext, financialNote, patient, billMonth, bhiCareManagement, minutes, subscriptOld, isCOCM, isGeneral, out warningOld))
            {
                warning = patient.Person.FullName + ": " + warningOld;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds, saves and audits one auto-created superbill for one patient and one bill month.
        /// careManagementType picks the builder: "APCM", "GUIDE", "CCM" or "CPO" go to their own
        /// builders, and any other value, including "BHI", goes to CreateBHI. All work happens in a
        /// sibling context, so a failed validation leaves nothing pending in the caller's context.
        /// A false result means no superbill was saved, or its save or a step after it failed, and
        /// warning holds the reason when there is one.
        /// </summary>
        public static bool ProcessCcmCpo(
            ObjectContext objectContext,
            string careManagementType,
            Guid patientUid,
            Guid providerUid,
            int logMonth,
            int minutes,
            int providerMinutes,
            bool isComplex,
            bool isCOCM,
            bool isGeneral,
            Guid selectedARBatchUid,
            out string warning)
        {
            // The warning stays empty on paths that fail without a message, such as a patient
            // query that does not return exactly one row.
            warning = string.Empty;
            // Every object built here belongs to this sibling context, which is disposed at the
            // end of the using block whether the method succeeds or fails.
            using (var financialNoteContext = objectContext.CreateSiblingContext())
            {
                // The note is created in the sibling context, so a builder failure returns before
                // any save.
                var fn = new CCMCPOFinancialNote(financialNoteContext);
                // billMonth starts as the 1st of the yyyymm month; the builders' date windows
                // depend on this.
                var billMonth = LogMonthAsDate(logMonth);
                // The charge date is computed from the unadjusted 1st of the month, and it may be
                // replaced below when the patient died in that month.
                fn.ChargeDate = GetFinancialNoteChargeDate(billMonth);

                // LoadPatientForCareManagementBilling is called with the patient Guid and the bill
                // month date.
                var patients = new PatientFactory(financialNoteContext)
                        .FetchEntityList(
                            "LoadPatientForCareManagementBilling",
                            new object[]
                            {
                                "@patientUid", patientUid, "@billingDate", billMonth
                            });
                // A null result, no rows or more than one row all give false with an empty
                // warning.
                if (patients == null 
                    || patients.Count != 1)
                {
                    return false;
                }
                var p = patients[0];
                // Death-date handling: a death in an earlier month leaves everything unchanged, a
                // death in the bill month moves the dates back, and a death in an earlier period
                // than the bill month fails as deceased.
                if (p.Person.Deathdate.HasValue)
                {
                    // Only year and month are compared, so the day of death does not matter for
                    // choosing this branch.
                    if (billMonth.Year == p.Person.Deathdate.Year
                        && billMonth.Month == p.Person.Deathdate.Month)
                    {
                        // For example, a death on the 10th of the bill month makes the 9th both
                        // the charge date and billMonth. A death on the 1st moves both to the last
                        // day of the previous month.
                        var chargeDate = (DateTime)p.Person.Deathdate.AddDays(-1);
                        fn.ChargeDate = (NeoDate)chargeDate;
                        // billMonth is no longer the 1st after this, which changes the builders'
                        // effective-date and expiration comparisons.
                        billMonth = chargeDate;
                    }
                    else if (billMonth.Year > p.Person.Deathdate.Year
                        || (
                            billMonth.Year == p.Person.Deathdate.Year
                            && billMonth.Month > p.Person.Deathdate.Month
                           )
                    )
                    {
                        // Any bill month later than the death month ends here without building a
                        // note.
                        warning = "For " + p.Person.FullName + ", is deceased.";
                        return false;
                    }
                }

                // The note's patient is stored as the person Guid.
                fn.PatientUid = p.PersonUid;
                // The default referring provider is taken as of the current time, not as of the
                // bill month.
                fn.ReferredByProviderUid = p.GetDefaultReferringProviderGuid(financialNoteContext, DateTime.Now);

                // Set the main account
                if (p.Person.MainAccount != null)
                {
                    // The account is set only when a main account exists; otherwise AccountUid is
                    // left as it was.
                    fn.AccountUid = p.Person.MainAccount.AccountUid;
                }

                // Exact, case-sensitive string dispatch; any unmatched value falls to the BHI
                // builder.
                if (careManagementType == "APCM")
                {
                    if (!CreateAPCM(financialNoteContext, fn, p, billMonth, isComplex, out warning))
                    {
                        return false;
                    }
                }
                else if (careManagementType == "GUIDE")
                {
                    if (!CreateGUIDE(financialNoteContext, fn, p, billMonth, isComplex, out warning))
                    {
                        return false;
                    }
                }
                else if (careManagementType == "CCM")
                {
                    if (!CreateCCM(financialNoteContext, fn, p, billMonth, minutes, providerMinutes, isComplex, out warning))
                    {
                        return false;
                    }
                }
                else if (careManagementType == "CPO")
                {
                    // CPO uses the providerUid argument to find the service site.
                    if (!CreateCPO(fn, p, providerUid, billMonth, objectContext, out warning))
                    {
                        return false;
                    }
                }
                else
                {
                    // The BHI builder also receives the minutes and the isCOCM and isGeneral
                    // flags.
                    if (!CreateBHI(objectContext, fn, p, minutes, isCOCM, isGeneral, billMonth, out warning))
                    {
                        return false;
                    }
                }

                // An empty batch Guid passes a null batch to the processor.
                var arBatch = selectedARBatchUid == Guid.Empty ? null : new ARBatchFactory(financialNoteContext).FindObject(selectedARBatchUid);

                // This log collects any exception and is the one written to the audit below.
                var financialNoteWorkflowLog = WorkflowLog.Create("ControlCareManagementReviewFilter.CreateSuperbillButtonClick", LogEventLevel.Info);
                // Cleared only in the catch block, so any throw from processing, saving,
                // re-statusing or the command marks the run as failed.
                var saved = true;
                try
                {
                    // Notes and CareManagementType are set just before processing, so every
                    // successful builder's note carries the care type string.
                    fn.Notes = string.Format("Superbill Autocreated by Care Management Review for {0}.", careManagementType);
                    fn.CareManagementType = careManagementType;

                    // A separate log is passed to FinancialNoteProcessor; it is not the one
                    // audited below.
                    var notesLog = WorkflowLog.Create("FinancialNoteProcessor().Execute", LogEventLevel.Info);
                    // Processing runs on the built note and the optional batch before anything is
                    // saved.
                    new FinancialNoteProcessor().Execute(financialNoteContext, fn, arBatch, notesLog);
                    // The save must come before the CCM status step, which fetches the superbills
                    // by FinancialNoteUid through a new sibling context.
                    financialNoteContext.SaveChanges(true, 30, null, null);

                    // Set status
                    if (careManagementType == "CCM")
                    {
                        // The returned superbill-to-status map is not used here; the method's own
                        // save applies the statuses.
                        PostProcessCcmSuperbillWithStatus(financialNoteContext, fn);
                    }

                    // This command runs for every care type, passing the note's Guid and its
                    // charge date.
                    var command = new DbObjectContextCommand("SetAPCMSuperbillDates");
                    command.AddParameter("@FinancialNoteUid", fn.FinancialNoteUid);
                    command.AddParameter("@serviceDate", fn.ChargeDate);
                    // If this command throws, the note has already been saved but the method still
                    // returns false.
                    financialNoteContext.ExecuteNonQuery(command);
                }
                catch (Exception ex)
                {
                    // Exceptions are recorded here and not rethrown, so the audit write below
                    // still runs and the method then returns false.
                    saved = false;
                    warning = p.Person.FullName + ": " + ex.Message;
                    financialNoteWorkflowLog.Add($"Exception: {ex.Message}", true);
                }

                // The audit is built from the workflow log, which holds an exception entry only
                // when the try block failed.
                var writeWorkflowAuditArgs = new WorkflowAuditWriteArgs()
                {
                    WorkflowDescription = "Auto-create superbills from CCM/BHI/CPO/APCM data",
                    WorkflowLog = financialNoteWorkflowLog
                };
                // The audit is written on both success and failure, before the result is returned.
                AuditWorkflowLog.WriteWorkflowAuditWithSafeSave(financialNoteContext, writeWorkflowAuditArgs);
                // A false result here can follow a save that has already happened, as with a
                // failing status step or command.
                if (!saved)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Splits a yyyymm integer into year and month and returns the 1st of that month. For
        /// example, 202311 gives year 2023, month 11 and day 1.
        /// </summary>
        public static DateTime LogMonthAsDate(int logMonth)
        {
            // Integer division drops the last two digits, which hold the month.
            var year = logMonth / 100;
            // The remainder is the month; a value such as 202300 gives month 0, and the DateTime
            // constructor throws ArgumentOutOfRangeException.
            var month = logMonth - (year * 100);
            return new DateTime(year, month, 1);
        }

        /// <summary>
        /// Gives every superbill of the saved note one of two configured statuses. Superbills whose
        /// patient record still lists all of the note's diagnoses as current get the valid status;
        /// the others get the inactive-diagnosis status. The updates are saved in a sibling
        /// context, and the returned map holds each superbill Guid with its new status.
        /// </summary>
        public static Dictionary<Guid, Guid> PostProcessCcmSuperbillWithStatus(ObjectContext financialNoteContext,
            CCMCPOFinancialNote financialNote)
        {
            // Returned empty when the note has no superbills.
            var userGeneratedSuperbills = new Dictionary<Guid, Guid>();

            // Settings, superbills and diagnosis history are all read through this one sibling
            // context, which is also the one saved below.
            using (var readContext = financialNoteContext.CreateSiblingContext())
            {
                // Both statuses are resolved once, before the superbill loop.
                var settings = GetPostProcessCcmSuperbillStatusSettings(readContext);

                var fs = new FetchSpecification<Superbill>(readContext);
                // Only superbills tied to this note's FinancialNoteUid are re-statused.
                fs.Qualifier = Qualifier.Format("FinancialNoteUid = {0}", financialNote.FinancialNoteUid);
                var superbills = readContext.GetObjects(fs);

                // Returns before SaveChanges when there is nothing to update.
                if (!superbills.Any())
                {
                    return userGeneratedSuperbills;
                }

                // Valid superbills are collected first and updated in a second pass; the inactive
                // ones are updated inside the first loop.
                var validSuperbills = new List<Superbill>();
                foreach (Superbill superbill in superbills)
                {
                    // The same diagnosis list from the note is checked for each superbill; only
                    // the patient Guid changes.
                    var codes = DiagnosisCurrentOnPatientRecord(readContext, superbill.Patient.PersonUid, financialNote.DiagnosisList.Select(dx => dx.Value));
                    if (!codes)
                    {
                        // The settings always hold a value, because each product parameter falls
                        // back to the preliminary status.
                        superbill.SuperbillStatusUid = (Guid)settings.InactiveDiagnosisSuperbillStatusUid;
                        userGeneratedSuperbills.Add(superbill.SuperbillUid, superbill.SuperbillStatusUid);
                    }
                    else
                    {
                        validSuperbills.Add(superbill);
                    }
                }

                // Every superbill that passed the diagnosis check gets the valid status.
                foreach (var validSuperbill in validSuperbills)
                {
                    // The cast reads the settings value set by
                    // GetPostProcessCcmSuperbillStatusSettings.
                    validSuperbill.SuperbillStatusUid = (Guid)settings.ValidSuperbillStatusUid;
                    userGeneratedSuperbills.Add(validSuperbill.SuperbillUid, validSuperbill.SuperbillStatusUid);
                }

                // One save covers all status changes made in this context.
                readContext.SaveChanges(true, 30, null, null);
            }

            // The map contains exactly one entry per superbill fetched above.
            return userGeneratedSuperbills;
        }

        /// <summary>
        /// Reads the two CCM superbill status product parameters. Each falls back to the
        /// preliminary superbill status when the parameter is missing or its GuidValue is null, so
        /// both statuses are always set.
        /// </summary>
        public static UseProviderMinutesResponse GetPostProcessCcmSuperbillStatusSettings(ObjectContext readContext)
        {
            // Both results are returned in this response object.
            var useProviderMinutesResponse = new UseProviderMinutesResponse();

            // The parameter that holds the status for superbills whose diagnoses are still
            // current.
            var validSuperbillStatus = ProductParameterUtility.Read(readContext, SystemGuid.ProductParameter_CCM_ValidSuperbillStatusUid);
            useProviderMinutesResponse.ValidSuperbillStatusUid = validSuperbillStatus?.GuidValue ??
                                                                 SystemGuid.ListSuperbillStatus_Preliminary;

            // The parameter that holds the status for superbills with a diagnosis that is no
            // longer current.
            var inactiveDiagnosisSuperbillStatus =
                ProductParameterUtility.Read(readContext, SystemGuid.ProductParameter_CCM_InactiveDiagnosisSuperbillStatusUid);
            useProviderMinutesResponse.InactiveDiagnosisSuperbillStatusUid = inactiveDiagnosisSuperbillStatus?.GuidValue ??
                                                                             SystemGuid.ListSuperbillStatus_Preliminary;

            return useProviderMinutesResponse;
        }


        /// <summary>
        /// Returns true only when every diagnosis in the list has its Code10 among the patient's
        /// current, unresolved, non-deleted problem diagnosis history rows. A patient with no such
        /// rows gives false even for an empty list; an empty list with at least one row gives true.
        /// </summary>
        public static bool DiagnosisCurrentOnPatientRecord(ObjectContext objectContext, Guid patientUid, IEnumerable<IDiagnosis> diagnosisList)
        {
            var diagnoses = new FetchSpecification<PatientProblemDiagnosisHistory>(objectContext);
            // ResolvedDate is matched against null, so any resolved diagnosis is excluded from the
            // set.
            diagnoses.Qualifier = Qualifier.Format("IsCurrentHistoryRow = {0} AND ResolvedDate = {1} AND IsDelete = {2} AND PatientUid = {3}", true, null, false, patientUid);
            // The list is materialised once and reused for every diagnosis checked.
            var patientDiagnosisHistories = objectContext.GetObjects(diagnoses).ToList();

            // No current history at all fails the check before the list is looked at.
            if (!patientDiagnosisHistories.Any())
            {
                return false;
            }


            // The loop stops at the first diagnosis that has no match.
            foreach (var diagnosis in diagnosisList)
            {
                // Codes are compared with exact string equality on Code10, so a difference in case
                // or spacing counts as missing.
                if (!patientDiagnosisHistories
                    .Where(dh => dh.Code10 == diagnosis.Code10)
                    .Any())
                {
                    return false;
                }
            }
            // Reached only when every listed diagnosis matched at least one current history row.
            return true;
        }

        /// <summary>
        /// Rule:  If the current date is between the first and the last of the month for which the CCM is being generated, use that as he date for the
        /// financial note; otherwise the last day of that month.
        /// </summary>
        /// <param name="billMonth"></param>
        /// <returns></returns>
        public static NeoDate GetFinancialNoteChargeDate(DateTime billMonth)
        {

            // -1- If the current date is between the first and the last of the month for which the CCM is being generated, use that as the date
            // for the financial note; 
            var firstOfBillMonth = billMonth;
            // Exclusive upper bound. ProcessCcmCpo calls this before any death-date adjustment, so
            // billMonth is then the 1st of the month.
            var firstOfNextMonth = billMonth.AddMonths(1);
            // The current date is wrapped as a NeoDate so it can be compared with the DateTime
            // bounds.
            var currentNeoDate = new NeoDate(DateTime.Now);
            // For example, for a November bill month, running on the 17th of November returns the
            // 17th, while running in December returns the 30th of November. A bill month in the
            // future also gets its last day.
            if (currentNeoDate >= firstOfBillMonth && currentNeoDate < firstOfNextMonth)
            {
                return currentNeoDate;
            }

            // -2- Otherwise the last day of the bill month.
            return (NeoDate)firstOfNextMonth.AddDays(-1);
        }

    }
}
