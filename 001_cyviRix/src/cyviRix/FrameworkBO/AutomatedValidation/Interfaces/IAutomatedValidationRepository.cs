using System;
using cyviRix.Framework.Interfaces;
using Neo.Core;

namespace cyviRix.FrameworkBO.AutomatedValidation.Interfaces
{
	/// <summary>
	/// Read advances to the next row in the style of a data reader; GetScrubArgs reads the current
	/// one.
	/// </summary>
	public interface IAutomatedValidationRepository
	{
		void Initialize( IDBContext dbCntx );

		IDBContext[] GetDBContexts();

		Guid[] SuperbillUids { get; }
		
		bool Read();

		object[] GetScrubArgs();

		/// <summary>
		/// Resolve the dateRange using conversion rules and reference date
		/// </summary>
		/// <param name="timespan">Guid represented the timespan used for filtering superbills</param>
		/// <param name="context">Optional ObjectContext to use for lookup data</param>
		/// <returns></returns>
		Tuple<DateTime, DateTime> GetTimespanDateRange(Guid timespan, ObjectContext context = null);

	}
}
