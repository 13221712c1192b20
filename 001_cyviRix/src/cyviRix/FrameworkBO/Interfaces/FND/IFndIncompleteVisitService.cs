/*
 * One update of the providers on a visit, returning a VisitUpdateProviderDto in a CommandResult.
 */
using AppService.Core.Models.FND.IncompleteVisits;
using AppService.Frameworks.Validation;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces.FND
{
    public interface IFndIncompleteVisitService
    {
        CommandResult<VisitUpdateProviderDto> UpdateProviders(ObjectContext context, VisitUpdateProviderDto visitUpdateProviderDto);
    }
}
