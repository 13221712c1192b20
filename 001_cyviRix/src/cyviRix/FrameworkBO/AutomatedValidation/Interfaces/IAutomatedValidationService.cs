/*
 * Declares two nullable-bool validation runs against a database context, plus a check of a
 * HybridDictionary result that yields a status message.
 */
using System.Collections.Specialized;
using cyviRix.Framework.Reporting;
using cyviRix.Framework.Interfaces;
namespace cyviRix.FrameworkBO.AutomatedValidation.Interfaces
{
	public interface IAutomatedValidationService
	{
		bool? ValidateAlphaII( IDBContext dbCntx );
		bool? ScrubQueuedClaims( IDBContext dbCntx );
		bool hdResultIsError( HybridDictionary hdResult, out string statusMessage );

		HybridDictionary hdResult { get; set; }

	}
}
