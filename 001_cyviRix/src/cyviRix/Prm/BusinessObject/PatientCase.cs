/*
 * Maps a patient case with its type and phase, its number, its dates and its authorization code.
 * CaseType and CaseTypePhase both resolve to ListMisc rows through their own Uid columns. The
 * attached PatientCaseModuleData rows are reachable as a child list keyed by PatientCaseUid.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class PatientCase : EntityObject
    {
        public Guid PatientCaseUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string AuthorizationCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public int CaseNum { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>
        /// This reads the same CaseNum column, passed by name, as int?. An unset case number
        /// therefore comes back as null instead of going through the int property.
        /// </summary>
        public int? CaseNumNull { get { return GetValue<int?>("CaseNum"); } set { SetValue(value, "CaseNum"); } }
        public ListMisc CaseType { get { return GetRelatedObject<ListMisc>("CaseTypeUid"); } set { SetRelatedObject("CaseTypeUid", value); } }
        public ListMisc CaseTypePhase { get { return GetRelatedObject<ListMisc>("CaseTypePhaseUid"); } set { SetRelatedObject("CaseTypePhaseUid", value); } }
        public Guid CaseTypePhaseUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid CaseTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime EndDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Holds the module data rows whose PatientCaseUid points at this case; the property has no
        /// setter.
        /// </summary>
        public IEntityObjectList<PatientCaseModuleData> PatientCaseModuleDataPatientCase { get { return GetRelatedObjects<PatientCaseModuleData>("PatientCaseUid"); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime StartDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
    }

    public class PatientCaseFactory : ObjectFactory<PatientCase>
    {
        public PatientCaseFactory(ObjectContext context) : base(context) { }
    }
}
