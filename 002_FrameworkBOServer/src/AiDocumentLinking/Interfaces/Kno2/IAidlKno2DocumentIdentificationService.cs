/*
 * Declares building an AidlDocumentContext from document data and config, a void call taking a
 * KnO2MessageContext and config, and a CommandResult-returning call on the same pair.
 */
using AppService.Frameworks.Validation;
using FrameworkBO.Server.AiDocumentLinking.Models;

namespace FrameworkBO.Server.AiDocumentLinking.Interfaces.Kno2
{
	public interface IAidlKno2DocumentIdentificationService
	{
		AidlDocumentContext IdentifyDocument(AidlDocumentData aidlDocumentData, AidlConfigDto config);

		void SetDefaultRecipientAndPatient(KnO2MessageContext messageContext, AidlConfigDto configDto);

		CommandResult CreateAAMessage(KnO2MessageContext messageContext, AidlConfigDto config);
	}
}
