/*
 * Declares mapping an UnlinkedDocumentsDto and an AidlConfigDto to an AidlDocumentContext, without
 * taking an ObjectContext.
 */
using System.Security;
using FrameworkBO.Server.AiDocumentLinking.Models;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.AiDocumentLinking.Interfaces
{
	public interface IAidlUnlinkedDocumentIdentificationService
	{
		AidlDocumentContext IdentifyDocument(UnlinkedDocumentsDto unlinkedDocumentDto, AidlConfigDto configDto);
	}
}
