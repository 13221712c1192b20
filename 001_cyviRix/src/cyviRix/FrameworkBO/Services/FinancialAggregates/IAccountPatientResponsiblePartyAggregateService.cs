/*
 * Builds the responsible-party aggregate for an account. The overload with createNewContext
 * chooses whether the work runs in a fresh context rather than the one passed in.
 */
using System;
using cyviRix.FrameworkBO.Repositories.Models.FinancialAggregates;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.FinancialAggregates {
	public interface IAccountPatientResponsiblePartyAggregateService {
		AccountPatientResponsiblePartyAggregateDto GetAccountPatientResponsiblePartyAggregate(ObjectContext objectContext, Guid accountUid);
		AccountPatientResponsiblePartyAggregateDto GetAccountPatientResponsiblePartyAggregate(ObjectContext objectContext, Guid accountUid, bool createNewContext);    
	}
}
