/*
 * Declares fetching a sequence of UnlinkedDocumentsDto, recording success or failure for a
 * document Guid, and loading one UnlinkedDocument by Guid, each within an ObjectContext.
 */
using System;
using System.Collections.Generic;
using FrameworkBO.Server.AiDocumentLinking.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace FrameworkBO.Server.AiDocumentLinking.Interfaces
{
	public interface IAidlUnlinkedDocumentService
	{
		IEnumerable<UnlinkedDocumentsDto> GetDocumentsToProcess(ObjectContext objectContext);
		void DocumentProcessingSuccess(ObjectContext objectContext, Guid documentId);
		void DocumentProcessingFailed(ObjectContext objectContext, Guid documentId);
		UnlinkedDocument GetUnlinkedDocument(ObjectContext objectContext, Guid documentId);
	}
}
