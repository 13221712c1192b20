/*
 * Abstract base for VisitComplexity holding a visit's complexity and service data. It covers
 * DocumentMdm values, counseling and face-to-face time, level of care, type of service, what the
 * complexity is based on, and one ...Checked column per history section. Many columns appear
 * twice: once typed as a plain value, and once as a ...Null property that passes the column name
 * to GetValue and SetValue with a nullable type. Only the ...Null forms can read and store a
 * missing value.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class VisitComplexityBase : EntityObject
    {
        /// <summary>
        /// Reads the BasedOnTypeID column as a raw int?, while BasedOnTypeID below reads the same
        /// column as BasedOnTypeIDs. For example, the number 3 is DocumentMDMSelected.
        /// </summary>
        public int? BasedOnTypeIDNull { get { return GetValue<int?>("BasedOnTypeID"); } set { SetValue(value, "BasedOnTypeID"); } }
        public string CounselingDescription { get { return GetValue<string>(); } set { SetValue(value); } }
        public int DocumentMdmData7 { get { return GetValue<int>(); } set { SetValue(value); } }
        public int? DocumentMdmData7Null { get { return GetValue<int?>("DocumentMdmData7"); } set { SetValue(value, "DocumentMdmData7"); } }
        public int DocumentMdmDx5 { get { return GetValue<int>(); } set { SetValue(value); } }
        public int? DocumentMdmDx5Null { get { return GetValue<int?>("DocumentMdmDx5"); } set { SetValue(value, "DocumentMdmDx5"); } }
        public int DocumentMdmRisk { get { return GetValue<int>(); } set { SetValue(value); } }
        public int? DocumentMdmRiskNull { get { return GetValue<int?>("DocumentMdmRisk"); } set { SetValue(value, "DocumentMdmRisk"); } }
        /// <summary>
        /// The Checked columns are ints except MedicationChecked, which is short.
        /// VisitComplexity.GetComplexityChecked treats any non-zero value as checked.
        /// </summary>
        public int DrugAllergyChecked { get { return GetValue<int>(); } set { SetValue(value); } }
        public int EnvtAllergyChecked { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>
        /// FaceToFaceTime is already DateTime?, so it and FaceToFaceTimeNull read the same column
        /// with the same type.
        /// </summary>
        public DateTime? FaceToFaceTime { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public DateTime? FaceToFaceTimeNull { get { return GetValue<DateTime?>("FaceToFaceTime"); } set { SetValue(value, "FaceToFaceTime"); } }
        public int FamilyChecked { get { return GetValue<int>(); } set { SetValue(value); } }
        public int FoodAllergyChecked { get { return GetValue<int>(); } set { SetValue(value); } }
        public int GeneticChecked { get { return GetValue<int>(); } set { SetValue(value); } }
        public int ImmunizationChecked { get { return GetValue<int>(); } set { SetValue(value); } }
        public int InfectionChecked { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>
        /// LevelOfCareNull and LevelOfCare below share the LevelOfCare column; null can be stored
        /// only through this property.
        /// </summary>
        public int? LevelOfCareNull { get { return GetValue<int?>("LevelOfCare"); } set { SetValue(value, "LevelOfCare"); } }
        public int MedicalChecked { get { return GetValue<int>(); } set { SetValue(value); } }
        public short MedicationChecked { get { return GetValue<short>(); } set { SetValue(value); } }
        public int MenstrualChecked { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>
        /// PlaceOfServiceDetail is exposed only in nullable form.
        /// </summary>
        public int? PlaceOfServiceDetailNull { get { return GetValue<int?>("PlaceOfServiceDetail"); } set { SetValue(value, "PlaceOfServiceDetail"); } }
        public int PregnancyChecked { get { return GetValue<int>(); } set { SetValue(value); } }
        public int SocialChecked { get { return GetValue<int>(); } set { SetValue(value); } }
        public int SpecialtyQAChecked { get { return GetValue<int>(); } set { SetValue(value); } }
        public int SurgeryChecked { get { return GetValue<int>(); } set { SetValue(value); } }
        public TypeOfServices TypeOfService { get { return GetValue<TypeOfServices>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// BasedOnTypeID is held as these numbers, so the explicit values 0 to 3 must stay as they
        /// are for existing values to keep their meaning.
        /// </summary>
        public enum BasedOnTypeIDs { ComplexityBasedOnTimeUserEntered = 0, ComplexityBasedOnTimeAutomatic = 1, VisitTypeandTimeAsMeds = 2, DocumentMDMSelected = 3 }
        /// <summary>
        /// TypeOfService maps the numbers 0 to 22 to these members; for example, 19 reads as
        /// OfficeOutpatientEstablished.
        /// </summary>
        public enum TypeOfServices { Counseling = 0, InpatientOutpatientNewHospitalCare = 1, InpatientOutpatientSubsequentHospitalCare = 2, InpatientOutpatientConsultation = 3, HospitalEmergencyCareServices = 4, HospitalEmergencyCriticalCare = 5, HospitalObservationCarePCS = 6, NursingFacilityCareIC = 7, NursingFacilityCareSC = 8, CustodialCareNFNewPatient = 9, CustodialCareNFEstablishedPatient = 10, CustodialCareAssistedLiving = 11, HomeCareDomiciliary = 12, EncounterOutpatient = 13, EncounterHospitalBed = 14, EncounterOtherNonOffice = 15, EncounterNursingFacility = 16, EncounterOtherHealthFacility = 17, OfficeOutpatientNew = 18, OfficeOutpatientEstablished = 19, OfficeOutpatientPreventiveIndividual = 20, InpatientOutpatientInitial = 21, InpatientOutpatientSubsequent = 22 }
        /// <summary>
        /// Uses the same VisitUid column as the Guid property above.
        /// </summary>
        public Visit Visit { get { return GetRelatedObject<Visit>("VisitUid"); } set { SetRelatedObject("VisitUid", value); } }

        /// <summary>
        /// Enum view of the BasedOnTypeID column, which BasedOnTypeIDNull reads as int?.
        /// </summary>
        public BasedOnTypeIDs BasedOnTypeID { get { return GetValue<BasedOnTypeIDs>(); } set { SetValue(value); } }
        public DateTime? CounselingTime { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public int DocumentMdmSelect { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>
        /// DocumentMdmSelect follows the same plain and ...Null pairing as the DocumentMdm data, Dx
        /// and risk columns.
        /// </summary>
        public int? DocumentMdmSelectNull { get { return GetValue<int?>("DocumentMdmSelect"); } set { SetValue(value, "DocumentMdmSelect"); } }
        public int LevelOfCare { get { return GetValue<int>(); } set { SetValue(value); } }
        public bool TransitionOfCare { get { return GetValue<bool>(); } set { SetValue(value); } }
    }
}
