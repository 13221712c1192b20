/*
 * Holds one immunization given to or refused by a patient, with its vaccine, dose, lot, site,
 * route, manufacturer, funding, VIS dates, eligibility and visit links. Most links come as a pair:
 * a related object read through a key column, and the bare Guid of that key. Several links also
 * keep a stored name, such as VaccineRouteName. AdministeredDateTime wraps the nullable stored
 * time in a PrmDateTime, and Clone copies the row through EntityCopy.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ImmunizationHistory : EntityObject
    {
        /// <summary>
        /// Each read builds a new PrmDateTime from the stored DateTime?, or returns null when none
        /// is stored; the setter stores null for null and otherwise the wrapper's Value.
        /// </summary>
        public cyviRix.Framework.Types.PrmDateTime AdministeredDateTime { get { DateTime? value = GetValue<DateTime?>(); return value.HasValue ? new cyviRix.Framework.Types.PrmDateTime(value.Value) : null; } set { SetValue(value == null ? (DateTime?)null : value.Value); } }
        public DateTime? DateOnVIS { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public DateTime? DateVISGiven { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        /// <summary>
        /// ExpirationDate is a non-nullable DateTime, unlike DateOnVIS and DateVISGiven, so it
        /// cannot read as null.
        /// </summary>
        public DateTime ExpirationDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid ImmunizationHistoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// ImmzCompletionUid, ImmzHistorySourceUid and ImmzReactionUid are bare keys with no
        /// related object property in this class.
        /// </summary>
        public Guid ImmzCompletionUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// The ImmzCPII rows whose ImmunizationHistoryUid equals this row's key.
        /// </summary>
        public IEntityObjectList<ImmzCPII> ImmzCPIIImmunizationHistory { get { return GetRelatedObjects<ImmzCPII>("ImmunizationHistoryUid"); } }
        public Guid ImmzHistorySourceUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ImmzReactionUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListImmzRefusal ImmzRefusal { get { return GetRelatedObject<ListImmzRefusal>("ImmzRefusalUid"); } set { SetRelatedObject("ImmzRefusalUid", value); } }
        public Guid ImmzRefusalUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// InactiveDate and IsDelete are separate fields, and nothing in this class sets one from
        /// the other.
        /// </summary>
        public DateTime? InactiveDate { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public string Initials { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool IsDelete { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string NDC11 { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public DateTime OriginCreateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// PatientRefused is a plain flag, the refusal itself is the ImmzRefusal link, and nothing
        /// in this class keeps the two in step.
        /// </summary>
        public bool PatientRefused { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListTypeofVaccine TypeofVaccine { get { return GetRelatedObject<ListTypeofVaccine>("TypeofVaccineUid"); } set { SetRelatedObject("TypeofVaccineUid", value); } }
        /// <summary>
        /// TypeofVaccineName is a stored column of its own, not read from TypeofVaccine, and the
        /// same holds for the other ...Name fields. Changing a link therefore leaves its name as it
        /// was unless the caller sets it too.
        /// </summary>
        public string TypeofVaccineName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid TypeofVaccineUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListVaccine Vaccine { get { return GetRelatedObject<ListVaccine>("VaccineUid"); } set { SetRelatedObject("VaccineUid", value); } }
        /// <summary>
        /// VaccineDose and VaccineUnits are separate strings, so no dose amount is parsed or
        /// checked here.
        /// </summary>
        public string VaccineDose { get { return GetValue<string>(); } set { SetValue(value); } }
        public ListVaccineFundingSource VaccineFundingSource { get { return GetRelatedObject<ListVaccineFundingSource>("VaccineFundingSourceUid"); } set { SetRelatedObject("VaccineFundingSourceUid", value); } }
        public string VaccineFundingSourceName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid VaccineFundingSourceUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string VaccineLotNo { get { return GetValue<string>(); } set { SetValue(value); } }
        public ListVaccineMfr VaccineMfr { get { return GetRelatedObject<ListVaccineMfr>("VaccineMfrUid"); } set { SetRelatedObject("VaccineMfrUid", value); } }
        public Guid VaccineMfrUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string VaccineName { get { return GetValue<string>(); } set { SetValue(value); } }
        public ListVaccineRoute VaccineRoute { get { return GetRelatedObject<ListVaccineRoute>("VaccineRouteUid"); } set { SetRelatedObject("VaccineRouteUid", value); } }
        public string VaccineRouteName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid VaccineRouteUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListVaccineSite VaccineSite { get { return GetRelatedObject<ListVaccineSite>("VaccineSiteUid"); } set { SetRelatedObject("VaccineSiteUid", value); } }
        public string VaccineSiteName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid VaccineSiteUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid VaccineUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string VaccineUnits { get { return GetValue<string>(); } set { SetValue(value); } }
        public ListVFCEligibility VFCEligibility { get { return GetRelatedObject<ListVFCEligibility>("VFCEligibilityUid"); } set { SetRelatedObject("VFCEligibilityUid", value); } }
        public Guid VFCEligibilityUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string VISCode { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Visit shares the VisitUid key with the VisitUid property below, so both describe the
        /// same visit link.
        /// </summary>
        public Visit Visit { get { return GetRelatedObject<Visit>("VisitUid"); } set { SetRelatedObject("VisitUid", value); } }
        public VisitProcedure VisitProcedure { get { return GetRelatedObject<VisitProcedure>("VisitProcedureUid"); } set { SetRelatedObject("VisitProcedureUid", value); } }
        public Guid VisitProcedureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }

        /// <summary>A new history row in the same context with this row's values (but its key).</summary>
        public ImmunizationHistory Clone()
        {
            // Passes this row's own Context, so the copy belongs to the same object context as the
            // original.
            return EntityCopy.Clone(this, Context, null);
        }
    }

    public class ImmunizationHistoryFactory : ObjectFactory<ImmunizationHistory>
    {
        public ImmunizationHistoryFactory(ObjectContext context) : base(context) { }
    }
}
