/*
 * Declares a MIME type check and two config-based limit checks that each return a bool and report
 * the measured page count or byte size through an out parameter.
 */
using FrameworkBO.Server.AiDocumentLinking.Models;
using Neo.Core;

namespace FrameworkBO.Server.AiDocumentLinking.Interfaces
{
	public interface IDocumentValidationService
	{
		bool IsMimeTypeSupported(string mimeTpe);

		bool ValidatePageCount(AidlConfigDto configDto, AidlDocumentData documentData, out int pageCount);

		bool ValidateAttachmentSize(AidlConfigDto configDto, AidlDocumentData documentData,
			out int sizeInBytes);
	}
}
