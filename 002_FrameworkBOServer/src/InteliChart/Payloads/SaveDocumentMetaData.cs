/*
 * Sends metadata for attachments that are out of date. CreatePayloads fetches the out-of-date list
 * together with the result object from the base class. When the list has items, it passes them to
 * the base MapAndAddPayloads. The overrides here add a sendable or a rejected PayloadContext for
 * one attachment, and both tag it with an Attachment transacted identifier holding the attachment
 * UID.
 */
using FrameworkBO.Server.Interfaces.InteliChart;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Util.AttachmentHelper;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using cyviRix.Prm.BusinessObject;
using log4net;
using Neo.Core;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class SaveDocumentMetaData : PayloadsBaseWithLoopErrorHandling, IInteliChartPayloads, IServiceInstanceWithInstanceId
    {
        private readonly IVendorPracticeIdService _vendorPracticeIdService;
        public SaveDocumentMetaData(IAppServerDbContext dbContextProvider, IPayloadBaseService payloadBaseService, IInteliChartLogger logger, IVendorPracticeIdService vendorPracticeIdService, IInteliChartIcMessageLogger inteliChartIcMessageLogger)
            : base(dbContextProvider, payloadBaseService, logger, inteliChartIcMessageLogger)
        {
            _vendorPracticeIdService = vendorPracticeIdService;
        }
        /// <summary>
        /// Adds a rejected context with no payload for one attachment. It keeps the MessageObjectId
        /// and Attachment transacted identifier a mapped item would get, so the failure is reported
        /// against that attachment.
        /// </summary>
        public override void CreateAndAddPayloadFailure<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            var attachmentObjectType = viewObject as AttachmentMetaData_OutOfDate_DTO;

            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = attachmentObjectType.AttachmentUid,                
                DiagnosticMessage = "Exception creating save DTO",
                Payload = null
            };
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "Attachment", attachmentObjectType.AttachmentUid);
            payloadContext.SetLocalRejected("Exception creating save DTO");
            srd.PayloadContexts.Add(payloadContext);

            return;
        }
        public override void MapAndAddPayload<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            var attachmentObjectType = viewObject as AttachmentMetaData_OutOfDate_DTO;
            // The sent FileName is never the original name: CreateDefaultFileName always yields
            // "Attachment" plus an extension. ApplicationType is FileExtension with dots removed,
            // so ".pdf" becomes "pdf".
            var saveDto = new SaveDocumentMetaDataDto()
            {
                VendorPersonId = attachmentObjectType.PersonUid.ToString(),
                VendorPracticeId = _vendorPracticeIdService.VendorPracticeId(),
                VendorEncounterId = attachmentObjectType.VisitUid.ToString(),
                VendorDocumentId = attachmentObjectType.AttachmentUid.ToString(),
                FileName = CreateDefaultFileName(attachmentObjectType.FileName, attachmentObjectType.FileExtension),
                FileDescription = attachmentObjectType.FileDescription,
                Size = attachmentObjectType.AttachmentContentSize,
                ApplicationType = attachmentObjectType.FileExtension?.Replace(".", string.Empty),
                IsDeleted = attachmentObjectType.IsDeleted,
                BypassDocumentRules = attachmentObjectType.BypassDocumentRules,
                VendorModifyDate = DateHelper.StandardFormatNoMillis(attachmentObjectType.LastModifiedDate),
                DocumentType = attachmentObjectType.DocumentType,
                DocumentCode = attachmentObjectType.DocumentCode,
            };

            // SignOffDate arrives as a string. Any value TryParse cannot read, including null or
            // empty, is sent as null rather than failing the item.
            if (DateTime.TryParse(attachmentObjectType.SignOffDate, out var signOffDate))
            {
                saveDto.SignOffDate = DateHelper.StandardFormatNoMillis(signOffDate);
            }
            else
            {
                saveDto.SignOffDate = null;
            }

            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = attachmentObjectType.AttachmentUid,
                DiagnosticMessage = $"VendorDocumentId({attachmentObjectType.AttachmentUid}), VendorPersonId({attachmentObjectType.PersonUid})",
                Payload = saveDto,
            };
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "Attachment", attachmentObjectType.AttachmentUid);
            // Checks the built name, not the original. If neither source gives an extension, the
            // context is still added but marked locally rejected.
            if (string.IsNullOrWhiteSpace(GetFileNameExtension(saveDto.FileName)))
            {
                payloadContext.SetLocalRejected(payloadContext.MessageName + ": Rejected due to missing file name extension.");
            }
            srd.PayloadContexts.Add(payloadContext);
        }
        
        public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
        {
            var (attachmentObjectTypes, srd) = GetOutOfDateList<AttachmentMetaData_OutOfDate_DTO>(icProcessorDto);

            // Nothing out of date, or no list at all, returns the result object exactly as
            // GetOutOfDateList produced it.
            if (attachmentObjectTypes is null || attachmentObjectTypes.Count == 0)
            {
                return srd;
            }

            // The delete processor argument is null; neither override here reads it.
            MapAndAddPayloads(icProcessorDto, null, srd, attachmentObjectTypes);

            return srd;
        }
        /// <summary>
        /// Takes the extension from the original file name and falls back to defaultExtension only
        /// when that is blank. For example, "scan.final.PDF" gives "Attachment.PDF", and "notes"
        /// with ".txt" gives "Attachment.txt".
        /// </summary>
        private string CreateDefaultFileName(string origFileName, string defaultExtension)
        {
            var defaultFileName = "Attachment";
            var ext = GetFileNameExtension(origFileName);
            return Path.ChangeExtension(defaultFileName, string.IsNullOrWhiteSpace(ext) ? defaultExtension : ext);
        }
        /// <summary>
        /// Returns the text after the last dot, without the dot. It returns empty when the name is
        /// null or empty, has no dot, or ends with a dot; "a.b.pdf" gives "pdf".
        /// </summary>
        public static string GetFileNameExtension(string fileName)
        {
            if (string.IsNullOrEmpty(fileName)) { return string.Empty; }

            int dot = fileName.LastIndexOf('.');
            string extOnly = dot == -1 ? string.Empty : fileName.Substring(dot + 1);
            return extOnly;
        }
    }
}
