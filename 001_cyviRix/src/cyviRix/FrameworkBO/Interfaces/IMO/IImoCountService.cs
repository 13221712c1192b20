/*
 * Declares a generic count over search text. Each form takes either loose arguments, with optional
 * gender and age, or an ImoCountCommand. The Full variants return the result wrapped in a
 * CommandResult instead of bare.
 */
using AppService.Core.Models.IMO.Common.Commands;
using AppService.Frameworks.Validation;
using System.Threading.Tasks;
using static AppService.Core.Models.IMO.Common.Commands.ImoCountCommand;

namespace cyviRix.FrameworkBO.Interfaces.IMO
{
    public interface IImoCountService<T>
    {
        Task<T> Count(string searchText, ImoGender? patientGender = null, int? patientAgeInYears = null);

        Task<T> Count(ImoCountCommand command);

        Task<CommandResult<T>> CountFull(string searchText, ImoGender? patientGender = null, int? patientAgeInYears = null);

        Task<CommandResult<T>> CountFull(ImoCountCommand command);
    }
}
