/*
 * Maps a VisitComplexity business object onto EMCoderVisitComplexityDto through an AutoMapper
 * profile. Absent nullable codes become 0 and enum values are cast to int. Face-to-face time is
 * turned into a string, with "0" when it is absent. Place of service is not copied from the
 * source; it is derived from the type of service by GetPlaceOfService while the map runs.
 */
using AppService.Core.Models.EMCoder;
using AutoMapper;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.EMCoder
{
    public class EMCoderMapper: Profile
    {
        public EMCoderMapper()
        {
            // The first three members test the nullable ...Null property and cast its value, so a
            // missing value becomes 0 instead of throwing; for example, LevelOfCareNull with no
            // value gives LevelOfService 0. The three decision-making levels work differently: the
            // ...Null property only decides whether a value exists, and the number itself is read
            // from the matching non-null property.
            CreateMap<VisitComplexity, EMCoderVisitComplexityDto>()
                .ForMember(d=>d.BasedOnTypeID,o=>o.MapFrom(s=>s.BasedOnTypeIDNull.HasValue?(int)s.BasedOnTypeIDNull.Value:0))
                .ForMember(d=>d.LevelOfService,o=>o.MapFrom(s=>s.LevelOfCareNull.HasValue?(int)s.LevelOfCareNull.Value:0))
                .ForMember(d=>d.PlaceOfServiceDetail,o=>o.MapFrom(s=>s.PlaceOfServiceDetailNull.HasValue?(int)s.PlaceOfServiceDetailNull.Value:0))
                .ForMember(d=>d.TypeOfService,o=>o.MapFrom(s=>(int)s.TypeOfService))
                .ForMember(d=>d.CounselingDescription,o=>o.MapFrom(s=>s.CounselingDescription))
                .ForMember(d => d.MedicalDecisionMakingProblemsLevel, o => o.MapFrom(s => s.DocumentMdmDx5Null.HasValue ? s.DocumentMdmDx5 : 0))
                .ForMember(d => d.MedicalDecisionMakingDataLevel, o => o.MapFrom(s => s.DocumentMdmData7Null.HasValue ? s.DocumentMdmData7 : 0))
                .ForMember(d => d.MedicalDecisionMakingRiskLevel, o => o.MapFrom(s => s.DocumentMdmRiskNull.HasValue ? s.DocumentMdmRisk : 0))
                .ForMember(d=>d.PlaceOfService,o=>o.MapFrom(s=>GetPlaceOfService(s)))
                .ForMember(d=>d.Time,o=>o.MapFrom(s=>s.FaceToFaceTimeNull.HasValue?s.FaceToFaceTime.ToString():"0"));
        }

        /// <summary>
        /// Groups type-of-service enum members into numeric place-of-service codes, with several
        /// members sharing one code. For example, NursingFacilityCareIC and NursingFacilityCareSC
        /// both return 7.
        /// </summary>
        private int GetPlaceOfService(VisitComplexity vc)
        {
            switch (vc.TypeOfService)
            {
                case VisitComplexity.TypeOfServices.InpatientOutpatientNewHospitalCare:
                case VisitComplexity.TypeOfServices.InpatientOutpatientSubsequentHospitalCare:
                case VisitComplexity.TypeOfServices.InpatientOutpatientConsultation:
                    return 1;
                case VisitComplexity.TypeOfServices.HospitalEmergencyCareServices:
                case VisitComplexity.TypeOfServices.HospitalEmergencyCriticalCare:
                case VisitComplexity.TypeOfServices.HospitalObservationCarePCS:
                    return 6;
                case VisitComplexity.TypeOfServices.NursingFacilityCareIC:
                case VisitComplexity.TypeOfServices.NursingFacilityCareSC:
                    return 7;
                case VisitComplexity.TypeOfServices.CustodialCareNFNewPatient:
                case VisitComplexity.TypeOfServices.CustodialCareNFEstablishedPatient:
                case VisitComplexity.TypeOfServices.CustodialCareAssistedLiving:
                case VisitComplexity.TypeOfServices.HomeCareDomiciliary:
                    return 9;
                case VisitComplexity.TypeOfServices.EncounterOutpatient:
                case VisitComplexity.TypeOfServices.EncounterHospitalBed:
                case VisitComplexity.TypeOfServices.EncounterOtherNonOffice:
                case VisitComplexity.TypeOfServices.EncounterNursingFacility:
                case VisitComplexity.TypeOfServices.EncounterOtherHealthFacility:
                    return 2;
                case VisitComplexity.TypeOfServices.OfficeOutpatientNew:
                case VisitComplexity.TypeOfServices.OfficeOutpatientEstablished:
                case VisitComplexity.TypeOfServices.OfficeOutpatientPreventiveIndividual:
                    return 4;
                case VisitComplexity.TypeOfServices.InpatientOutpatientInitial:
                case VisitComplexity.TypeOfServices.InpatientOutpatientSubsequent:
                    return 5;
                // Any type of service not listed here, including members added to the enum later,
                // maps to 0.
                default:
                    return 0;
            }
        }
    }
}
