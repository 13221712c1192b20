using System;
using System.Linq;
using System.Security;
using Neo.Core;
using Neo.Framework;
using cyviRix.FrameworkBO.Util.ChartAccess;

namespace cyviRix.Prm.BusinessObject
{
    public class Visit : VisitBase
    {
        /// <summary>Creates a row of this visit (VisitUid set) in its context; on a completed visit it is an addendum.</summary>
        public T VisitItemCreate<T>(string loginName, Guid loginUid) where T : EntityObject
        {
            T item = Context.CreateObject<T>();
            item.SetProperty("VisitUid", VisitUid);
            StampVisitItem(item, loginUid);
            if (IsCompleted)
                MarkAddendum(item, loginName);
            return item;
        }

        /// <summary>Marks a row of this visit as an addendum appended by the user.</summary>
        public void VisitItemAddAsAddendum(EntityObject item, string loginName, Guid loginUid)
        {
            StampVisitItem(item, loginUid);
            MarkAddendum(item, loginName);
        }

        /// <summary>
        /// Removes a row of this visit. A row with an IsDelete column is flagged deleted and the deletion recorded in its
        /// AddendumNotes, unless it was only just added to an open visit (then it is removed outright, as is a row without IsDelete).
        /// </summary>
        public void VisitItemDelete(EntityObject item, string loginName, Guid loginUid, bool keepRow = false)
        {
            if (item == null)
                return;
            if (!item.EntityMap.HasColumn("IsDelete") || (!keepRow && !IsCompleted && item.RowState == System.Data.DataRowState.Added))
            {
                item.Delete();
                return;
            }
            StampVisitItem(item, loginUid);
            item.SetProperty("IsDelete", true);
            AppendAddendumNote(item, "Deleted", loginName);
        }

        static void StampVisitItem(EntityObject item, Guid loginUid)
        {
            if (item.EntityMap.HasColumn("LastModifiedByUid"))
                item.SetProperty("LastModifiedByUid", loginUid);
            if (item.EntityMap.HasColumn("LastModifiedDate"))
                item.SetProperty("LastModifiedDate", DateTime.Now);
        }

        static void MarkAddendum(EntityObject item, string loginName)
        {
            if (item.EntityMap.HasColumn("IsAddendum"))
                item.SetProperty("IsAddendum", true);
            AppendAddendumNote(item, "Appended", loginName);
        }

        /// <summary>AddendumNotes holds a fragment of &lt;Appended/Deleted Name=".." Date=".."/&gt; elements (read by the visit formatters).</summary>
        static void AppendAddendumNote(EntityObject item, string action, string loginName)
        {
            if (!item.EntityMap.HasColumn("AddendumNotes"))
                return;
            string notes = item.GetProperty("AddendumNotes") as string;
            item.SetProperty("AddendumNotes", notes + "<" + action + " Name=\"" + SecurityElement.Escape(loginName ?? "") + "\" Date=\"" + DateTime.Now + "\" />");
        }

        /// <summary>The insurance plan of the visit: the primary insurance of the account period covering the visit date.</summary>
        public InsurancePlan GetInsurancePlan()
        {
            AccountInsurance primary = Account?.GetAccountPeriod(VisitDate)?.GetPrimaryInsurance();
            return primary?.PersonInsurancePlan?.InsurancePlan;
        }

        /// <summary>
        /// The visit's insurance plan when it takes part in quality reporting, and the plan's clinical-quality flag;
        /// both stay as passed in when the visit's plan takes no part.
        /// </summary>
        public void GetInsuranceQualityReportingInitiatives(ref Guid insurancePlanUid, ref bool capValueClinicalQuality)
        {
            InsurancePlan plan = GetInsurancePlan();
            if (plan != null && plan.QualityReportingInitiative)
            {
                insurancePlanUid = plan.InsurancePlanUid;
                capValueClinicalQuality = plan.CAPValueClinicalQuality;
            }
        }

        /// <summary>The visit's complexity row, created when the visit has none yet.</summary>
        public VisitComplexity GetVisitComplexity()
        {
            VisitComplexity complexity = VisitComplexityVisit;
            if (complexity == null)
            {
                complexity = Context.CreateObject<VisitComplexity>();
                complexity.VisitUid = VisitUid;
            }
            return complexity;
        }

        /// <summary>The visit's (not deleted) diagnosis with the ICD-10 code, or else the ICD-9 code.</summary>
        public VisitDiagnosis FindVisitDiagnosis(string code9, string code10)
        {
            var live = VisitDiagnosisVisit.Where(vd => !vd.IsDelete).ToList();
            return (string.IsNullOrEmpty(code10) ? null : live.FirstOrDefault(vd => vd.Code10 == code10))
                ?? (string.IsNullOrEmpty(code9) ? null : live.FirstOrDefault(vd => vd.Code9 == code9));
        }

        /// <summary>The patient education monograph of a medication on a visit: its education form that is no coupon (no LDM program).</summary>
        public static VisitEduForm GetPatientMonograph(Guid visitUid, MedicationSIG medicationSig)
        {
            if (medicationSig == null)
                return null;
            return new VisitEduFormFactory(medicationSig.Context).Find("VisitUid = {0} AND MedicationSIGUid = {1}", visitUid, medicationSig.MedicationSIGUid)
                .FirstOrDefault(vef => vef.LDM_ProgramIdNull == null);
        }

        public static VisitEduForm AddPatientMonograph(Guid visitUid, MedicationSIG medicationSig)
        {
            VisitEduForm vef = GetPatientMonograph(visitUid, medicationSig);
            if (vef != null || medicationSig == null)
                return vef;
            vef = medicationSig.Context.CreateObject<VisitEduForm>();
            vef.VisitUid = visitUid;
            vef.MedicationSIGUid = medicationSig.MedicationSIGUid;
            vef.Name = medicationSig.DrugName;
            return vef;
        }

        public static void RemovePatientMonograph(Guid visitUid, MedicationSIG medicationSig)
        {
            GetPatientMonograph(visitUid, medicationSig)?.Delete();
        }

        /// <summary>False when the user's chart restrictions (loaded from the database) hide the visit's patient or the visit.</summary>
        public bool DoesUserHaveAccessToVisit(Guid userUid)
        {
            RestrictedPatientList restrictions = new RestrictedPatientList();
            restrictions.LoadRestrictions(Context, userUid, new[] { PatientUid }, false, false);
            RestrictedPatient restricted = restrictions.GetRestrictedPatient(PatientUid);
            return restricted == null || (!restricted.IsRestrictedPatient && !restricted.IsRestrictedVisitUid(VisitUid));
        }
    }

    public class VisitFactory : ObjectFactory<Visit>
    {
        public VisitFactory(ObjectContext context) : base(context) { }
    }
}
