/*
 * Reads and updates UnlinkedDocument entities through an ObjectContext for the AI linking job.
 * GetDocumentsToProcess runs a named fetch and maps each entity to a DTO. The success and failure
 * methods look an entity up by attachment id, then either delete it or set LinkingFailed, and
 * neither calls a save on the context.
 */
using AppService.Frameworks.Core.Mappers;
using FrameworkBO.Server.AiDocumentLinking.Interfaces;
using FrameworkBO.Server.AiDocumentLinking.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FrameworkBO.Server.AiDocumentLinking.UnlinkedDocuments
{
    public class AidlUnlinkedDocumentService : IAidlUnlinkedDocumentService
    {
        private readonly IAutoTypeMapper<UnlinkedDocument, UnlinkedDocumentsDto> _unlinkedDocumentMapper;

        public AidlUnlinkedDocumentService(IAutoTypeMapper<UnlinkedDocument, UnlinkedDocumentsDto> unlinkedDocumentMapper)
        {
            _unlinkedDocumentMapper = unlinkedDocumentMapper;
        }

        public void DocumentProcessingFailed(ObjectContext objectContext, Guid documentId)
        {
            var unlinkedDocument = GetUnlinkedDocument(objectContext, documentId);
            if (unlinkedDocument == null)
            {
                // An id with no matching entity is ignored without error, here and in
                // DocumentProcessingSuccess.
                return;
            }

            unlinkedDocument.LinkingFailed = true;
        }

        public void DocumentProcessingSuccess(ObjectContext objectContext, Guid documentId)
        {
            var unlinkedDocument = GetUnlinkedDocument(objectContext, documentId);
            if (unlinkedDocument == null)
            {
                return;
            }

            unlinkedDocument.Delete();
        }

        public IEnumerable<UnlinkedDocumentsDto> GetDocumentsToProcess(ObjectContext objectContext)
        {
            var documents = objectContext.FetchEntityList("GetUnlinkedDocumentsForAIProcessing") as IEntityObjectList<UnlinkedDocument>;
            // If the fetch returns null or a list of another type, the as cast yields null and an
            // empty list is returned instead.
            return documents?.Select(x => _unlinkedDocumentMapper.Map(x)).ToList() ?? new List<UnlinkedDocumentsDto>();
        }

        public UnlinkedDocument GetUnlinkedDocument(ObjectContext objectContext, Guid documentId)
        {
            // documentId is matched against AttachmentUid, not against the unlinked document's own
            // id.
            var fetch = new FetchSpecification<UnlinkedDocument> { Qualifier = Qualifier.Format("AttachmentUid = {0}", documentId) };
            
            return objectContext.GetObject<UnlinkedDocument>(fetch);
        }
    }
}
