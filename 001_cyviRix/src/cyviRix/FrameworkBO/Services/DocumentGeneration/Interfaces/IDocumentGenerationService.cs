/*
 * Renders one document from DocumentGenerationDetailsDto to HTML, PDF bytes, or plain text.
 */
using cyviRix.FrameworkBO.Services.DocumentGeneration.Models;
using static FrameworkBO.FormattingTemplates.TemplateInterpreter;

namespace cyviRix.FrameworkBO.Services.DocumentGeneration.Interfaces {
	public interface IDocumentGenerationService {
		string GenerateAsHtmlContent(DocumentGenerationDetailsDto documentGenerationDetailsDto);
		/// <summary>
		/// documentSettings defaults to null, so callers that pass no DocumentSaveSettings still
		/// receive PDF bytes; documentGenerationDetailsDtoemplateId is the same details DTO that
		/// the other two methods take.
		/// </summary>
		byte[] GenerateAsPdfContent(
			DocumentGenerationDetailsDto documentGenerationDetailsDtoemplateId, DocumentSaveSettings documentSettings = null);
		string GenerateAsTextContent(DocumentGenerationDetailsDto documentGenerationDetailsDto);
	}
}
