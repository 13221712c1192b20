/*
 * Declares generic text search that takes either loose arguments, with optional gender, age,
 * resultsPerPage, page and dymSize, or an ImoSearchCommand. SearchFull returns the same result
 * wrapped in a CommandResult.
 */
using AppService.Core.Models.IMO.Common.Commands;
using AppService.Frameworks.Validation;
using System.Threading.Tasks;
using static AppService.Core.Models.IMO.Common.Commands.ImoSearchCommand;

namespace cyviRix.FrameworkBO.Interfaces.IMO
{
    public interface IImoSearchService<T>
    {
        Task<T> Search(string searchText, ImoGender? patientGender = null, int? patientAgeInYears = null, int? resultsPerPage = null, int? page = null, int? dymSize = null);

        Task<T> Search(ImoSearchCommand command);

        Task<CommandResult<T>> SearchFull(string searchText, ImoGender? patientGender = null, int? patientAgeInYears = null, int? resultsPerPage = null, int? page = null, int? dymSize = null);

        Task<CommandResult<T>> SearchFull(ImoSearchCommand command);
    }
}
