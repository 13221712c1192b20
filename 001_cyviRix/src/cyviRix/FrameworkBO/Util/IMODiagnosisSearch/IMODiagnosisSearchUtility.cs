/*
 * Looks up diagnoses through the IMO service by description plus ICD codes, by ICD codes alone, or
 * by lexical code, and maps each returned term's primary diagnosis to a DxDto with the injected
 * mapper. Each async method awaits the service with ConfigureAwait(false) and converts its
 * CommandResult. Each synchronous wrapper blocks on the matching async method and turns a failed
 * result into an empty list or null. The static helpers build the matching input DTOs and map a
 * term by hand without the mapper.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AppService.Core.Models.IMO.ImoProblem;
using AppService.Core.Models.IMO.ImoProblem.InputDtos;
using AppService.Core.Models.IMO.ImoProblem.Results;
using static AppService.Core.Models.IMO.ImoProblem.Results.ImoTermDto;
using AppService.Frameworks.Core.Mappers;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.IMO;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Util.IMODiagnosisSearch
{
    public class IMODiagnosisSearchUtility
    {
        private readonly ICommonImoService _commonImoService;

        /// <summary>
        /// Maps one IMO diagnosis DTO to a DxDto and is applied to every primary diagnosis the
        /// async lookups return.
        /// </summary>
        private readonly IAutoTypeMapper<ImoDiagnosisDto, DxDto> _dxDtoMapper;

        public IMODiagnosisSearchUtility(
            ICommonImoService commonImoService,
            IAutoTypeMapper<ImoDiagnosisDto, DxDto> dxDtoMapper)
        {
            _commonImoService = commonImoService;
            _dxDtoMapper = dxDtoMapper;
        }

        public List<DxDto> FindPrimaryDiagnosisByCodeDescription(string lexicalDescription, string code10, string code9)
        {
            // Blocks on .Result until the async lookup completes. A result flagged as a failure
            // yields an empty list instead of being passed on.
            var result = FindPrimaryDiagnosisByCodeDescriptionAsync(lexicalDescription, code10, code9).Result;
            if (result.IsFailure)
                return new List<DxDto>();

            return result.Result.ToList();
        }

        public async Task<CommandResult<IEnumerable<DxDto>>> FindPrimaryDiagnosisByCodeDescriptionAsync(string lexicalDescription, string code10, string code9)
        {
            var result = await _commonImoService
                .FindDiagnosisByCodeDescription(lexicalDescription, code10, code9).ConfigureAwait(false);

            // The Select is lazy, so the mapper runs only when the sequence is enumerated, as the
            // ToList in the synchronous wrapper does.
            return result.Convert(x =>
                x.Results.Select(y =>
                        _dxDtoMapper.Map(y.PrimaryDiagnosis)));
        }

        public static ImoTermInputDto FindPrimaryDiagnosisByCodeDescription_Input(string lexicalDescription,
            string code10, string code9)
        {
            // The search query is the description, and the filter ANDs a title match on that same
            // description with an ICD match on both codes.
            var imoTermInputDto = new ImoTermInputDto
            {
                SearchQuery = lexicalDescription,
                FilterByExpression = FilterExpressionHelper.ExpressionAnd(FilterExpressionHelper.FilterByTitle(lexicalDescription), FilterExpressionHelper.FilterByIcd(code10, code9))
            };
            return imoTermInputDto;
        }

        public List<DxDto> FindPrimaryDiagnosisByCode(string code10, string code9)
        {
            var result = FindPrimaryDiagnosisByCodeAsync(code10, code9).Result;
            if (result.IsFailure)
                return new List<DxDto>();

            return result.Result.ToList();
        }

        public async Task<CommandResult<IEnumerable<DxDto>>> FindPrimaryDiagnosisByCodeAsync(string code10, string code9)
        {
            var result = await _commonImoService
                .FindDiagnosisByCode(code10, code9).ConfigureAwait(false);

            return result.Convert(x =>
                x.Results.Select(y =>
                    _dxDtoMapper.Map(y.PrimaryDiagnosis)));
        }

        public static ImoTermInputDto FindPrimaryDiagnosisByCode_Input(string code10, string code9)
        {
            // Here the search query is only the ICD-10 code, while the filter still matches on
            // both codes.
            return new ImoTermInputDto
            {
                SearchQuery = code10,
                FilterByExpression = FilterExpressionHelper.FilterByIcd(code10, code9)
            };
        }

        public DxDto FindPrimaryDiagnosisByLexicalCode(string lexicalCode)
        {
            var result = FindPrimaryDiagnosisByLexicalCodeAsync(lexicalCode).Result;
            // A single term is expected, so a failure yields null rather than an empty list.
            if ((result.IsFailure))
                return null;

            return result.Result;

        }
        public async Task<CommandResult<DxDto>> FindPrimaryDiagnosisByLexicalCodeAsync(string lexicalCode)
        {
            var result = await _commonImoService
                .FindDiagnosisByLexicalCode(lexicalCode).ConfigureAwait(false);

            return result.Convert(x =>
                _dxDtoMapper.Map(x.PrimaryDiagnosis));
        }

        /// <summary>
        /// Maps by hand instead of through the injected mapper, which lets it be called without an
        /// instance.
        /// </summary>
        public static DxDto ProcessResultToDxDto(ImoTermDto imoTerm)
        {
            // Returns null when the term is null or has no primary diagnosis.
            if (imoTerm != null && imoTerm.PrimaryDiagnosis != null)
            {
                var primaryDiagnosis = imoTerm.PrimaryDiagnosis;
                // Numeric fields are parsed from strings and fall back to null when parsing fails.
                // For example, an empty Icd10Rafs list makes FirstOrDefault return null, so the
                // factor is null, and a SnomedCode of "12345" becomes 12345L.
                var dxDto = new DxDto
                {
                    Code10 = primaryDiagnosis.Icd10Code,
                    Code9 = primaryDiagnosis.Icd9Code,
                    CodeDescription = primaryDiagnosis.Description,
                    HccCommunityFactorsNull =
                    decimal.TryParse(primaryDiagnosis.Icd10Rafs.FirstOrDefault(), out var icd10Rafs)
                        ? icd10Rafs
                        : (decimal?)null,
                    HccModelCatNull =
                        int.TryParse(primaryDiagnosis.Icd10HccModelCat, out var icd10HccModelCat)
                            ? icd10HccModelCat
                            : (int?)null,
                    SnomedCTConceptIdNull =
                        long.TryParse(primaryDiagnosis.SnomedCode, out var snomedCode) ? snomedCode : (long?)null,
                    LexicalCodeNull =
                        long.TryParse(primaryDiagnosis.PrimaryLexicalCode, out var lexical) ? lexical : (long?)null,
                    ParentLexicalCodeNull =
                        long.TryParse(primaryDiagnosis.ParentLexicalCode, out var parent) ? parent : (long?)null,
                    PrimaryLexicalDescription = primaryDiagnosis.PrimaryLexicalDescription
                };
                return dxDto;
            }
            return null;
        }
    }
}
