/*
 * Maps one patient care-management record onto typed properties that read and write their columns
 * through GetValue and SetValue. Patient, CareCoordinator, MedicalServicesProvider and APCMLevel
 * are resolved from their matching Uid columns. The linked diagnoses come back as a child list
 * keyed by PatientCareManagementUid. No factory is declared for this entity.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class PatientCareManagement : EntityObject
    {
        /// <summary>
        /// The EffectiveDate column name as a constant, so queries and sorts can refer to it by
        /// name. It must stay equal to the EffectiveDate property's column.
        /// </summary>
        public static class ColumnNames { public const string EFFECTIVE_DATE = "EffectiveDate"; }
        public Guid PatientCareManagementUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListMisc APCMLevel { get { return GetRelatedObject<ListMisc>("APCMLevelUid"); } set { SetRelatedObject("APCMLevelUid", value); } }
        /// <summary>
        /// This is nullable, unlike the other Uid columns in this class, so a record may carry no
        /// APCM level at all.
        /// </summary>
        public Guid? APCMLevelUid { get { return GetValue<Guid?>(); } set { SetValue(value); } }
        public Provider CareCoordinator { get { return GetRelatedObject<Provider>("CareCoordinatorUid"); } set { SetRelatedObject("CareCoordinatorUid", value); } }
        public Guid CareCoordinatorUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid CareTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime EffectiveDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public DateTime ExpirationDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public MedicalServicesProvider MedicalServicesProvider { get { return GetRelatedObject<MedicalServicesProvider>("MedicalServicesProviderUid"); } set { SetRelatedObject("MedicalServicesProviderUid", value); } }
        public Guid MedicalServicesProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Patient Patient { get { return GetRelatedObject<Patient>("PatientUid"); } set { SetRelatedObject("PatientUid", value); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Holds the RelPatientCareManagementDiagnosis rows whose PatientCareManagementUid column
        /// points at this record; the property has no setter.
        /// </summary>
        public IEntityObjectList<RelPatientCareManagementDiagnosis> RelPatientCareManagementDiagnosisPatientCareManagement { get { return GetRelatedObjects<RelPatientCareManagementDiagnosis>("PatientCareManagementUid"); } }
        public Guid StatusUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
