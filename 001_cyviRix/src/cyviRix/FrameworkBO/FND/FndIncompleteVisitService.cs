/*
 * Changes the rendering and billing providers on an existing visit, then saves the context with an
 * audit string built from that visit. The visit is found by VisitUid, and each provider id is
 * matched against Provider.PersonUid. A provider id that is missing or matches no provider leaves
 * that slot unchanged instead of failing. Only a missing or unknown visit id gives a failure.
 */
using AppService.Core.Models.FND.IncompleteVisits;
using AppService.Frameworks.Core.Extensions;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.FND;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.FrameworkBO.FND
{
	public class FndIncompleteVisitService : IFndIncompleteVisitService
	{
		public CommandResult<VisitUpdateProviderDto> UpdateProviders(ObjectContext context, VisitUpdateProviderDto visitUpdateProviderDto)
		{
			if (!visitUpdateProviderDto.VisitId.HasValue)
			{
				return CommandResult.Failure<VisitUpdateProviderDto>("VisitId was null");
			}
			var visit = new VisitFactory(context)
				.FindUnique(nameof(Visit.VisitUid), visitUpdateProviderDto.VisitId);

			if (visit is null)
			{
				return CommandResult.Failure<VisitUpdateProviderDto>("VisitId was invalid");
			}

			var providerFactory = new ProviderFactory(context);
			if (visitUpdateProviderDto.RenderingProviderId.HasValue)
			{
				var renderingProvider = providerFactory.FindUnique(nameof(Provider.PersonUid), visitUpdateProviderDto.RenderingProviderId);
				if (renderingProvider is not null)
				{
					visit.RenderingProvider = renderingProvider;
				}
			}

			if (visitUpdateProviderDto.BillingProviderId.HasValue)
			{
				var billingProvider = providerFactory.FindUnique(nameof(Provider.PersonUid), visitUpdateProviderDto.BillingProviderId);
				if (billingProvider is not null)
				{
					visit.Provider = billingProvider;
				}
			}

			context.SaveChanges(true, 30, FndAuditHelper.CreateAuditString(visit));
			// The input DTO comes back unchanged, so the result doesn't show whether either
			// provider was actually replaced.
			return CommandResult.Success(visitUpdateProviderDto);
		}
	}
}
