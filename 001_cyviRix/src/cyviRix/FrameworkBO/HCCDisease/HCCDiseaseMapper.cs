/*
 * AutoMapper profile that turns patient problem history and visit diagnoses into identical HCC_Dto
 * shapes for the calculator. The category becomes "HCC" followed by the model number, missing
 * numbers and factors become 0, DxDetail holds the source object itself, and InCurrentVisit is
 * left for the caller to set.
 */
using AppService.Core.Models.HCCDisease;
using AutoMapper;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.HCCDisease
{
	public class HCCDiseaseMapper : Profile
	{
		public HCCDiseaseMapper()
		{
			//HCC_Dto mappings
			CreateMap<PatientProblemDiagnosisHistory, HCC_Dto>()
				.ForMember(
					d => d.Category,
					o => o.MapFrom(s => "HCC" + s.HccModelCat))
				.ForMember(
					d => d.HccModelCat,
					o => o.MapFrom(s => FixInt(s.HccModelCat)))
				.ForMember(
					d => d.DxDetail,
					o => o.MapFrom(s => s))
				.ForMember(
					d => d.HCC,
					o => o.MapFrom(s => FixDecimal(s.HccCommunityFactors)))
				.ForMember(
					d => d.InCurrentVisit,
					o => o.Ignore());

			CreateMap<VisitDiagnosis, HCC_Dto>()
				.ForMember(
					d => d.Category,
					o => o.MapFrom(s => "HCC" + s.HccModelCat))
				.ForMember(
					d => d.HccModelCat,
					o => o.MapFrom(s => FixInt(s.HccModelCat)))
				.ForMember(
					d => d.DxDetail,
					o => o.MapFrom(s => s))
				.ForMember(
					d => d.HCC,
					o => o.MapFrom(s => FixDecimal(s.HccCommunityFactors)))
				.ForMember(
					d => d.InCurrentVisit,
					o => o.Ignore());
		}

		private static int FixInt(int? i)
		{
			return i.GetValueOrDefault();
		}

		private static decimal FixDecimal(decimal? d)
		{
			return d.GetValueOrDefault();
		}
	}
}
