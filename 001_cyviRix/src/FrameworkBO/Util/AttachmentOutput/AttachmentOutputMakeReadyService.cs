/*
 * Builds an AttachmentOutputMakeReady for one attachment, runs it and returns it. The
 * parameterless constructor wires server implementations. One text control factory is shared by
 * the formatter factory and the converter service, and the header and footer service uses the
 * formatter factory. The other constructor takes all four dependencies from the caller. Each
 * MakeReady call creates a fresh object, so no attachment state is kept between calls.
 */
using FrameworkBO.FormattingTemplates;
using Neo.Core;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Interfaces.Util.AttachmentOutput;
using cyviRix.Prm.BusinessObject;
using System;

namespace FrameworkBO.Util.AttachmentOutput
{
    public class AttachmentOutputMakeReadyService : IAttachmentOutputMakeReadyService
    {
        private readonly IAttachmentConverterService _converterService;
        private readonly IAttachmentOutputHeadersAndFootersService _ahafService;
        private readonly ITextControlFactory _textControlFactory;
        private readonly IAttachmentFormatterFactory _attachmentFormatterFactory;

        public AttachmentOutputMakeReadyService()
        {
            _textControlFactory = new PrmServerTextControlFactory();
            var foxitServiceFactory = new ObsoleteNoInjectFoxitServiceFactory();
            _attachmentFormatterFactory = new AttachmentFormatterFactory(foxitServiceFactory, _textControlFactory);
            _converterService = new ServerAttachmentConverterService(_textControlFactory);
            _ahafService = new ServerAttachmentOutputHeadersAndFootersService(_attachmentFormatterFactory);
        }

        public AttachmentOutputMakeReadyService(IAttachmentConverterService converterService, IAttachmentOutputHeadersAndFootersService ahafService, ITextControlFactory textControlFactory, IAttachmentFormatterFactory attachmentFormatterFactory)
        {
            _converterService = converterService;
            _ahafService = ahafService;
            _textControlFactory = textControlFactory;
            _attachmentFormatterFactory = attachmentFormatterFactory;
        }

        public IDisclosableAttachmentOutput MakeReady(ObjectContext objectContext, Guid patientUid, string origFileNameWithExtension, byte[] documentBytes, string printedByName, Attachment attachment)
        {
            // The returned object already holds the finished bytes and name; its getters carry the
            // result.
            var makeReady = new AttachmentOutputMakeReady(_converterService, _ahafService, documentBytes, origFileNameWithExtension, patientUid);
            makeReady.MakeReady(objectContext, attachment, printedByName);
            return makeReady;
        }

        public IDisclosableAttachmentOutput MakeReady(ObjectContext objectContext, Guid patientUid, string origFileNameWithExtension, byte[] documentBytes, string printedByName, Neo.Core.NeoDate visitDate)
        {
            // This path has no attachment record, so there is no formatting template check, and
            // both the header step and the conversion step always run.
            var makeReady = new AttachmentOutputMakeReady(_converterService, _ahafService, documentBytes, origFileNameWithExtension, patientUid);
            makeReady.MakeReady(objectContext, printedByName, visitDate);
            return makeReady;
        }
    }
}
