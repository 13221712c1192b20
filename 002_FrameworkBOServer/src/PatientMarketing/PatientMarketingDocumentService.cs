/*
 * Renders one patient marketing batch detail as a PDF for viewing, using either the RTF or the
 * plain-text formatting template tied to the batch. It reads the batch process and its
 * intermediate XML to get the formatting template id, and reads the detail record and its XML to
 * get the patient uid. It then asks the notification template finder for the matching template
 * identifiers and hands the chosen one to the PDF generator. Missing records and generation errors
 * come back as a NotificationDocumentContent with a summary instead of an exception, while an
 * unknown type string throws.
 */
using System;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Services.DocumentGeneration.Models;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using FrameworkBO.Server.Notifications.NotificationDocumentGeneration.Interfaces;
using FormattingTemplates = cyviRix.FrameworkBO.FormattingTemplates;
using cyviRix.FrameworkBO.Services.Notifications.NotificationDocumentGeneration.Models;
using cyviRix.Prm.BusinessObject.NonEntityObjects.BehavioralHealth;

namespace FrameworkBO.Server.PatientMarketing
{
    using FormattingTemplates = cyviRix.FrameworkBO.FormattingTemplates;
    public class PatientMarketingDocumentService : IPatientMarketingDocumentService
    {
        private readonly IBatchProcessPatientMarketingRepository batchProcessPatientMarketingRepository;
        private readonly IBatchProcessDetailPatientMarketingRepository batchProcessDetailPatientMarketingRepository;
        private readonly INotificationTemplateFinder notificationTemplateFinder;

        private readonly IPdfNotificationDocumentGeneratorService pdfNotificationDocumentGeneratorService;

        public PatientMarketingDocumentService(
            IBatchProcessPatientMarketingRepository batchProcessPatientMarketingRepository,
            IBatchProcessDetailPatientMarketingRepository batchProcessDetailPatientMarketingRepository,
            IPdfNotificationDocumentGeneratorService pdfNotificationDocumentGeneratorService,
            INotificationTemplateFinder notificationTemplateFinder)
        {
            this.batchProcessPatientMarketingRepository = batchProcessPatientMarketingRepository;
            this.batchProcessDetailPatientMarketingRepository = batchProcessDetailPatientMarketingRepository;
            this.pdfNotificationDocumentGeneratorService = pdfNotificationDocumentGeneratorService;
            this.notificationTemplateFinder = notificationTemplateFinder;
        }

        /// <summary>
        /// The two public entry points differ only in the type string, which picks which template
        /// identifier is filled in below.
        /// </summary>
        public NotificationDocumentContent GetRtfDocumentAsPdfForViewing(Guid batchProcessUid, Guid batchProcessDetailUid)
        {
            return GetDocumentAsPdfForViewing(batchProcessUid, batchProcessDetailUid, "rtf");
        }
        
        public NotificationDocumentContent GetTextDocumentAsPdfForViewing(Guid batchProcessUid, Guid batchProcessDetailUid)
        {
            return GetDocumentAsPdfForViewing(batchProcessUid, batchProcessDetailUid, "text");
        }

        private NotificationDocumentContent GetDocumentAsPdfForViewing(Guid batchProcessUid, Guid batchProcessDetailUid, string type)
        {
            var batchProcessDto = batchProcessPatientMarketingRepository.Read(batchProcessUid);
            // An unknown batch uid returns a failed result right away, before any XML is parsed.
            if (batchProcessDto == null)
            {
                return new NotificationDocumentContent
                {
                    IsSuccess = false,
                    Summary = "Unable to create notification document as PDF - no valid Batch Process found."
                };
            }

            // The batch-level XML supplies SendParameters.FormattingTemplateId; the detail XML
            // read below supplies only the PatientUid.
            var intermediateXml = batchProcessPatientMarketingRepository.IntermediateXmlFromXml(batchProcessDto.IntermediateXml);

            var batchProcessDetailDto = batchProcessDetailPatientMarketingRepository.Read(batchProcessDetailUid);
            if (batchProcessDetailDto == null)
            {
                // This result sets only Summary, unlike the batch-not-found case, which also sets
                // IsSuccess to false explicitly.
                return new NotificationDocumentContent
                {
                    Summary = "Unable to create notification document as PDF - unable to locate BatchProcessDetail record."
                };
            }

            var detailXml = batchProcessDetailPatientMarketingRepository.DetailXmlFromXml(batchProcessDetailDto.DetailXml);

            // Template selection runs outside the try block of
            // CreateNotificationAsPdfDocumentForViewing. An exception from it or from the template
            // finder therefore reaches the caller instead of becoming a failed result.
            var formattingTemplate = GetFormattingTemplateIdentifier(detailXml.PatientUid, intermediateXml.SendParameters.FormattingTemplateId, type);
            return CreateNotificationAsPdfDocumentForViewing(formattingTemplate);
        }

        private NotificationDocumentContent CreateNotificationAsPdfDocumentForViewing(DocumentGenerationDetailsDto documentGenerationDetailsDto)
        {
            try
            {
                // Any exception from the generator is caught and turned into a result, with the
                // message as Summary and the full exception text, including stack trace, as
                // Details.
                var pdf = pdfNotificationDocumentGeneratorService.Generate(documentGenerationDetailsDto);
                
                return new NotificationDocumentContent
                {
                    ContentAsByteArray = pdf, IsSuccess = true
                };
            }
            catch (Exception exception)
            {
                return new NotificationDocumentContent
                {
                    Details = exception.ToString(),
                    Summary = exception.Message
                };
            }
        }

        private DocumentGenerationDetailsDto GetFormattingTemplateIdentifier(Guid personUid, FormattingTemplateId formattingTemplateId, string type)
        {
            // Only one of TextFormattingTemplateId and RtfFormattingTemplateId is set; the other
            // keeps the DTO's default value.
            var documentGenerationDetailsDto = new DocumentGenerationDetailsDto();
            switch (type)
            {
                case "text":
                    documentGenerationDetailsDto.TextFormattingTemplateId = GetTextFormattingTemplate(personUid, formattingTemplateId);
                    break;
                case "rtf":
                    documentGenerationDetailsDto.RtfFormattingTemplateId = GetRtfFormattingTemplate(personUid, formattingTemplateId);
                    break;
                default:
                    // Only reachable when a caller passes a type other than the two literals used
                    // by the public methods.
                    throw new InvalidOperationException("Unable to create notification document as PDF - No Formatting Template Identifier for type: " + type);
            }

            return documentGenerationDetailsDto;
        }

        private FormattingTemplates.FormattingTemplateIdentifier GetRtfFormattingTemplate(Guid personUid, FormattingTemplateId formattingTemplateId)
        {
            // The batch's template uid paired with the patient uid is the key given to the finder,
            // which returns identifiers for several formats. This method keeps the Rtf one and
            // pairs its uid with the same patient uid.
            var formattingTemplateIdentifier = new FormattingTemplates.FormattingTemplateIdentifier
            {
                FormattingTemplateUid = formattingTemplateId.Uid, RootObjectUid = personUid
            };
            var notificationTemplateId = notificationTemplateFinder.GetNotificationTemplateIdentifiers(formattingTemplateIdentifier);

            return new FormattingTemplates.FormattingTemplateIdentifier
            {
                FormattingTemplateUid = notificationTemplateId.Rtf.FormattingTemplateUid, RootObjectUid = personUid
            };
        }

        private FormattingTemplates.FormattingTemplateIdentifier GetTextFormattingTemplate(Guid personUid, FormattingTemplateId formattingTemplateId)
        {
            // Same two-step lookup as the RTF method, keeping the Text identifier's uid instead.
            var formattingTemplateIdentifier = new FormattingTemplates.FormattingTemplateIdentifier
            {
                FormattingTemplateUid = formattingTemplateId.Uid, RootObjectUid = personUid
            };
            var notificationTemplateId = notificationTemplateFinder.GetNotificationTemplateIdentifiers(formattingTemplateIdentifier);

            return new FormattingTemplates.FormattingTemplateIdentifier
            {
                FormattingTemplateUid = notificationTemplateId.Text.FormattingTemplateUid, RootObjectUid = personUid
            };
        }
    }
}
