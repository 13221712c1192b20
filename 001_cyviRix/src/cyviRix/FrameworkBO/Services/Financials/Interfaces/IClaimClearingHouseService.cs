/*
 * Reads one claim clearing house by Guid in the given context.
 */
using System;
using AppService.Core.Models.Financials.Clearinghouse;

namespace cyviRix.FrameworkBO.Services.Financials.Interfaces {
	public interface IClaimClearingHouseService {    
		ClaimClearingHouseDto GetClaimClearingHouse(Neo.Core.ObjectContext objectContext, Guid claimClearingHouseUid);    
	}
}
