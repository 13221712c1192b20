using System;
using System.Linq;
using cyviRix.FrameworkBO.Repositories.Models.FinancialAggregates;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.FinancialAggregates {
	/// <summary>
	/// The patient's share of an account's balance: what the procedures of the account's superbills leave the patient to pay.
	/// An unknown account has no aggregate (null).
	/// </summary>
	public class AccountPatientResponsiblePartyAggregateService : IAccountPatientResponsiblePartyAggregateService {
		public AccountPatientResponsiblePartyAggregateDto GetAccountPatientResponsiblePartyAggregate(ObjectContext objectContext, Guid accountUid) {
			return GetAccountPatientResponsiblePartyAggregate(objectContext, accountUid, false);
		}

		public AccountPatientResponsiblePartyAggregateDto GetAccountPatientResponsiblePartyAggregate(ObjectContext objectContext, Guid accountUid, bool createNewContext) {
			ObjectContext context = createNewContext ? objectContext.CreateSiblingContext() : objectContext;
			try {
				if (new AccountFactory(context).FindObject(accountUid) == null) {
					return null;
				}
				decimal balance = new SuperbillFactory(context).Find("AccountUid = {0}", accountUid)
					.SelectMany(superbill => superbill.SuperbillProcedureSuperbill).Sum(procedure => procedure.PatientBalance);
				return new AccountPatientResponsiblePartyAggregateDto { PatientBalance = balance };
			}
			finally {
				if (createNewContext) {
					context.Dispose();
				}
			}
		}
	}
}
