/*
 * Reads claim format values, either one by Guid or all of those under one format value type Guid.
 */
using System;
using System.Collections.Generic;
using AppService.Core.Models.Financials.ClaimFormatValue;

namespace cyviRix.FrameworkBO.Services.Financials.Interfaces {
	public interface IClaimFormatValueService {
		ClaimFormatValueDto GetClaimFormatValue(Neo.Core.ObjectContext objectContext, Guid claimFormatValueUid);
		IEnumerable<ClaimFormatValueDto> GetClaimFormatValuesByType(Neo.Core.ObjectContext objectContext, Guid claimFormatValueTypeUid);    
	}
}
