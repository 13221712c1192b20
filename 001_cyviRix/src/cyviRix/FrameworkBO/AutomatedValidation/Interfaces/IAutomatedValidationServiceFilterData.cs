using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.AutomatedValidation.Interfaces
{
	/// <summary>
	/// Filter criteria for choosing claims; maxItems caps how many are taken.
	/// </summary>
	public interface IAutomatedValidationServiceFilterData
	{
        int maxItems { get; set; }

		string[] SuperbillStatus { get; set; }
		string SuperbillID { get; set; }

		/// <summary>
		/// Fills these criteria from the named filter stored through the given context.
		/// </summary>
		void PullAutomatedValidationFilterCriteria( ObjectContext oc, string namedFilter );
		// Converts SuperbillStatus to GUIDs
		Guid[] GetSuperbillStatusUids();
		string GetSuperbillID();
		int[] GetClaimInsurance();
		Guid[] GetServiceSiteUids();
		Guid[] GetFinancialCenterUids();
		Guid[] GetBillingProviderUids();
		Guid[] GetRenderingProviderUids();
		Guid[] GetPatientUids();
		Guid[] GetResponsiblePartyUids();
		Guid[] GetBatchUids();
        Guid[] GetLastFollowUpModifiedByUids();
		/// <summary>
		/// Nullable so that a missing filter means "do not filter" rather than false.
		/// </summary>
		bool? GetPosted();
		// Finds Consent for services.. if conset only with consent being true..or consent not applied.
		bool? GetCCConsentOnly();
		Guid[] GetServiceDateTimespanUids();
		Guid[] GetPostingDateTimespanUids();

	}
}
