using AppService.Core.Models.IMO.ImoProblem.Results;
using AppService.Frameworks.Validation;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.Interfaces.IMO
{
    /// <summary>
    /// Diagnosis lookups that return wrapped results.
    /// </summary>
    public interface ICommonImoService
    {
        /// <summary>
        /// Finds a Diagnosis by Code (ICD-9 or ICD-10) or Description. Does not use wildcards on search.
        /// </summary>
        Task<CommandResult<ImoSearchResultDto>> FindDiagnosisByCodeDescription(string lexicalDescription, string code10, string code9);

        /// <summary>
        /// Finds a Diagnosis by Code (ICD-9 or ICD-10).
        /// </summary>
        Task<CommandResult<ImoSearchResultDto>> FindDiagnosisByCode(string code10, string code9);

        /// <summary>
        /// Searches for a diagnosis by lexical code.
        /// </summary>
        Task<CommandResult<ImoTermDto>> FindDiagnosisByLexicalCode(string lexicalCode);
    }
}
