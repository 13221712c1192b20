/*
 * Builds a parameter set from statement batch criteria, runs the "LoadStatementBalanceAll" entity
 * fetch with it, sorts the returned rows and copies each row into a ResponsiblePartyBalance.
 * Lookup is the entry point. BuildParameters chooses between an on-demand shape and a regular
 * shape. FetchBalances flattens the dictionary into alternating name and value arguments, and the
 * financial-center flag decides whether each result also carries its financial center. Some keys
 * carry trailing spaces and are passed exactly as written. A malformed last-name range throws
 * ArgumentException before any fetch runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Neo.Core;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.BatchProcessHandlers.Statements {
	public class AccountResponsiblePartyBalanceLookup {

		#region Public Functions

		/// <summary>
		/// Sorting happens inside FetchBalances before mapping, so the returned list keeps the
		/// sorter's order. The sorter is created with false, so rows are ordered by
		/// responsible-party full name only, even when the batch is by financial center.
		/// </summary>
		public ICollection<ResponsiblePartyBalance> Lookup(ObjectContext objectContext, StatementBatchCriteria criteria) {

			Dictionary<string, object> parameters = BuildParameters(criteria);
			IEntityObjectList<ViewStatementBalanceAll> vsbl = FetchBalances(objectContext, parameters);

			if (!criteria.IsByFinancialCenter) {
				return CreateResponsiblePartyBalanceList(vsbl);
			}
			return CreateResponsiblePartyByFinancalCenterBalanceList(vsbl);
		}

		#endregion

		#region Private Functions

		private Dictionary<string, object> BuildParameters(StatementBatchCriteria criteria) {

			Dictionary<string, object> parameters = new Dictionary<string, object>();
			// On-demand batches are filtered only by the chosen responsible parties and the
			// on-demand flag. The balance, date, send-statement and name-range filters apply only
			// to regular batches, while the financial-center filter is added in both cases.
			if (criteria.OnDemand != StatementBatchDetailBase.OnDemands.None)
			{
				AddResponsiblePartiesToParameters(parameters, criteria);
				AddOnDemandToParameters(parameters);
			}
			else
			{
				AddMinAndMaxBalanceToParameters(parameters, criteria);
				AddLastStatementDateToParameters(parameters, criteria);
				AddSendStatementEnabledCheck(parameters);
				if (!String.IsNullOrEmpty(criteria.LastNameRange))
				{
					AddLastNameRangeToParameters(parameters, criteria.LastNameRange.Trim());
				}
			}
			if (criteria.IsByFinancialCenter) {
				AddFinanicalCentersToParameters(parameters, criteria);
			}
			return parameters;
		}

		private IEntityObjectList<ViewStatementBalanceAll> FetchBalances(ObjectContext objectContext, Dictionary<string, object> parameters)
		{

			// Example: {"@minBalance": "0.01", "@sendStatement": true} becomes ["@minBalance",
			// "0.01", "@sendStatement", true], in the dictionary's enumeration order.
			List<object> parms = new List<object>();

			foreach (KeyValuePair<string, object> kvp in parameters) {
				parms.AddRange(new object[] { kvp.Key, kvp.Value });
			}

			// The cast assumes the fetch returns an entity list of this view type; the 300000 is
			// passed straight through as the timeout argument.
			IEntityObjectList<ViewStatementBalanceAll> vsbl = (IEntityObjectList<ViewStatementBalanceAll>)objectContext.FetchEntityListWithTimeout("LoadStatementBalanceAll", 300000, parms.ToArray()); 
			vsbl.Sort(new ViewStatementBalanceAllListSorter(false));
			return vsbl;
		}

		private void AddLastStatementDateToParameters(Dictionary<string, object> parameters, StatementBatchCriteria criteria) {

			// Not used for On Demand statements.
			if (criteria.OnDemand != StatementBatchDetailBase.OnDemands.None) {
				return;
			}

			int daysBack = 0;

			if (!criteria.DaysBack.HasValue) {
				return;
			}

			daysBack = Convert.ToInt32(criteria.DaysBack);
			// A null, zero or negative DaysBack adds no date filter, and @cycleTrigger is only
			// ever added together with a positive @daysBack.
			if (daysBack > 0) {
				// The key is added verbatim, trailing space included, and the cycle-trigger key
				// below has two trailing spaces.
				parameters.Add("@daysBack ", daysBack);
				if (criteria.StatementOnNewActivity) {
					parameters.Add("@cycleTrigger  ", true);
				}
			}
		}

		private void AddMinAndMaxBalanceToParameters(Dictionary<string, object> parameters, StatementBatchCriteria criteria) {

			// Min and Max balance don't affect On Demand statements.
			if (criteria.OnDemand != StatementBatchDetailBase.OnDemands.None) {
				return;
			}

			// GetMinStatementBalance never returns an empty string, so a regular batch always gets
			// @minBalance. The max bound uses decimal.ToString with the current culture, unlike
			// the fixed two-decimal format used for the minimum.
			string minBalance = GetMinStatementBalance(criteria);
			string maxBalance = criteria.MaxBalance.HasValue ? criteria.MaxBalance.ToString() : null;

			if (!String.IsNullOrEmpty(minBalance)) {
				parameters.Add("@minBalance", minBalance);
			}
			if (!String.IsNullOrEmpty(maxBalance)) {
				parameters.Add("@maxBalance", maxBalance);
			}
		}

		/// <summary>
		/// Examples: MinBalance 12.5 gives "12.50" whatever the statement amount is. MinBalance 0
		/// with MinimalStatementAmount 25 gives "25.00". A null or non-positive value for both
		/// gives "0.01".
		/// </summary>
		private string GetMinStatementBalance(StatementBatchCriteria criteria) {
			// Use either the minimum balance or the minimal statement amount.
			// If neither is > 0, use 0.01.
			if (criteria.MinBalance.HasValue)
			{
				if (criteria.MinBalance.Value > 0) {
					return String.Format("{0:0.00}", criteria.MinBalance.Value);
				}
			}
			if (criteria.MinimalStatementAmount.HasValue)
			{
				if (criteria.MinimalStatementAmount.Value > 0)	{
					return String.Format("{0:0.00}", criteria.MinimalStatementAmount.Value);
				}
			}
			return "0.01";
		}

		/// <summary>
		/// Segments are separated by ';' and each becomes "min-max", with "zzz" appended to the
		/// upper value. Example: "Ab - Cd;M" becomes "Ab-Cdzzz;M-Mzzz", and "M-" becomes "M-zzz"
		/// because the empty second value still counts as two parts.
		/// </summary>
		private void AddLastNameRangeToParameters(Dictionary<string, object> parameters, string lastNameRange) {

			string[] lastNameRanges = lastNameRange.Split(new char[] { ';' });
			List<string> finalRanges = new List<string>();

			foreach(string range in lastNameRanges) {

				string[] rangeValues = GetValidatedRangeValues(range, lastNameRange);

				string minRange = null;
				string maxRange = null;
				if (rangeValues.Length == 1) {
					minRange = rangeValues[0].Trim();
					maxRange = rangeValues[0].Trim() + "zzz";
				} else {
					if (rangeValues.Length == 2) {
						minRange = rangeValues[0].Trim();
						maxRange = rangeValues[1].Trim() + "zzz";
					}
				}
				finalRanges.Add(minRange + "-" + maxRange);
			}

			if (!finalRanges.Any()) {
				throw new ArgumentException("Statements not created - Invalid Last Name Range (" + lastNameRange + ")", "lastNameRange");
			}
			parameters.Add("@nameRangeSearch", String.Join(";", finalRanges));
		}

		/// <summary>
		/// Throws for an empty segment (for example the trailing ';' in "A;"), for an empty first
		/// value such as "-B", and for more than one dash such as "A-B-C". The whole original
		/// string goes into each message.
		/// </summary>
		private string[] GetValidatedRangeValues(string range, string lastNameRange) {

			if (String.IsNullOrEmpty(range)) {
				throw new ArgumentException("Statements not created - Invalid Last Name Range (" + lastNameRange + ")", "lastNameRange");
			}

			string[] rangeValues = range.Split(new char[] { '-' });
			if (String.IsNullOrEmpty(rangeValues[0])) {
				throw new ArgumentException("Statements not created - Null first range value (" + lastNameRange + ")", "lastNameRange");
			}
			if (rangeValues.Length != 1 && rangeValues.Length != 2) {
				throw new ArgumentException("Statements not created - Invalid number of range values (" + lastNameRange + ")", "lastNameRange");
			}

			return rangeValues;
		}

		/// <summary>
		/// An empty list adds no filter. Otherwise the GUIDs are joined with ';' in their default
		/// string format, and the key keeps its trailing space.
		/// </summary>
		private void AddFinanicalCentersToParameters(Dictionary<string, object> parameters, StatementBatchCriteria criteria) {

			if (!criteria.FinancialCenters.Any()) {
				return;
			}

			string fcUids = string.Join(";", criteria.FinancialCenters.ToArray());

			// space is intentional
			parameters.Add("@financialCenterUids ", fcUids);
		}

		private void AddResponsiblePartiesToParameters(Dictionary<string, object> parameters, StatementBatchCriteria criteria) {

			if (!criteria.AccountResponsibleParty.Any())
			{
				return;
			}

			string apUids = string.Join(";", criteria.AccountResponsibleParty.ToArray());
			parameters.Add("@accountResponsbilePartyUids", apUids);
		}

		private void AddOnDemandToParameters(Dictionary<string, object> parameters) {

			parameters.Add("@onDemand", 1);
		}

		private void AddSendStatementEnabledCheck(Dictionary<string, object> parameters) {

			parameters.Add("@sendStatement", true);
		}

		/// <summary>
		/// Copies only the party UID and balance, in the sorted order; FinancialCenter and
		/// AccessCode keep their defaults.
		/// </summary>
		private List<ResponsiblePartyBalance> CreateResponsiblePartyBalanceList(IEntityObjectList<ViewStatementBalanceAll> vsbl) {

			List<ResponsiblePartyBalance> apbList = new List<ResponsiblePartyBalance>();
			foreach (ViewStatementBalanceAll vsb in vsbl) {
				ResponsiblePartyBalance apb = new ResponsiblePartyBalance() {
					AccountResponsiblePartyUid = vsb.AccountResponsiblePartyUid,
					Balance = vsb.Balance
				};
				apbList.Add(apb);
			}

			return apbList;
		}

		/// <summary>
		/// Same as the plain list, but each entry also takes the row's financial-center UID.
		/// </summary>
		private List<ResponsiblePartyBalance> CreateResponsiblePartyByFinancalCenterBalanceList(IEntityObjectList<ViewStatementBalanceAll> vsbl) {

			List<ResponsiblePartyBalance> apbList = new List<ResponsiblePartyBalance>();
			foreach (ViewStatementBalanceAll vsb in vsbl) {
				ResponsiblePartyBalance apb = new ResponsiblePartyBalance() {
					AccountResponsiblePartyUid = vsb.AccountResponsiblePartyUid,
					FinancialCenter = vsb.FinancialCenterUid,
					Balance = vsb.Balance
				};
				apbList.Add(apb);
			}
			return apbList;
		}

		#endregion

		#region ViewStatementBalanceAll Comparer Class

		/// <summary>
		/// When the flag is true, rows are ordered by financial-center name first and then by
		/// responsible-party full name. Both comparisons use string.CompareTo, which is
		/// culture-sensitive.
		/// </summary>
		private class ViewStatementBalanceAllListSorter : IComparer {
			bool _isByFinancialCenter;

			internal ViewStatementBalanceAllListSorter(bool isByFinancialCenter) {
				_isByFinancialCenter = isByFinancialCenter;
			}

			public int Compare(object x, object y) {

				ViewStatementBalanceAll a = (ViewStatementBalanceAll)x;
				ViewStatementBalanceAll b = (ViewStatementBalanceAll)y;

				if (_isByFinancialCenter) {
					int fCenterComparisonResult = a.FinancialCenterName.CompareTo(b.FinancialCenterName);
					if (fCenterComparisonResult != 0) {
						return fCenterComparisonResult;
					}
				}

				int result = a.AccountResponsiblePartyFullName.CompareTo(b.AccountResponsiblePartyFullName);

				return result;

			}
		}

		#endregion

	}
}
