/*
 * Declares a repository initialized with an object context, job history uid and schedule
 * parameters, returning superbill filter strings for a given parameter string.
 */
using System;

namespace cyviRix.FrameworkBO.AutomatedValidation.Interfaces
{
	public interface IAutomatedValidationFilterRepository
	{
		IAutomatedValidationServiceFilterData serviceFilterData { get; set; }

		void Initialize( Neo.Core.ObjectContext objectContext, Guid jobHistoryUid, string jobScheduleParams );

		string sParams { get; set; }

		string GetNamedControlSuperbillFilter( string jobScheduleParams );

		string GetGuidSuperbillControlFilter( string jobScheduleParams );


	}
}
