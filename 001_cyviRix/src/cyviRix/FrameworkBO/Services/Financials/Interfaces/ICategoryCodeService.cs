/*
 * Looks up a category code by its external identifier string.
 */
using System;
using AppService.Core.Models.Financials.Clearinghouse.eMedix;

namespace cyviRix.FrameworkBO.Services.Financials.Interfaces {
	public interface ICategoryCodeService {
		CategoryCodeDto GetCategoryCode(Neo.Core.ObjectContext objectContext, String categoryCodeExternalId);    
	}
}
