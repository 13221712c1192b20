/*
 * Declares a single async entry point that takes both the Kno2 config and the general AIDL config
 * and returns an AidlKno2OrchestratorResult.
 */
using System.Threading.Tasks;
using FrameworkBO.Server.AiDocumentLinking.Models;
using FrameworkBO.Server.AiDocumentLinking.Models.Kno2;

namespace FrameworkBO.Server.AiDocumentLinking.Interfaces.Kno2
{
	public interface IAidlKno2MessageDownloadOrchestrator
	{
		Task<AidlKno2OrchestratorResult> OrchestrateAsync(AidlKno2ConfigDto kno2Config,
			AidlConfigDto config);
	}
}
