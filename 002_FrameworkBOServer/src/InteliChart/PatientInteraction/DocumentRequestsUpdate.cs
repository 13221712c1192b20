/*
 * Creates a secure message from a document request. Update fetches a fixed document-requests
 * subtype and asks the injected secure message service to build the message from both contexts and
 * the DTO. It returns success or a fixed-text failure, and the choice depends only on the
 * service's Success flag.
 */
using System;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.InteliChart.Extensions;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Messages;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Guard = Ardalis.GuardClauses.Guard;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public class DocumentRequestsUpdate : IDocumentRequestsUpdate
    {
        private readonly IIcSecureMessageService _icSecureMessageService;

        public DocumentRequestsUpdate(IIcSecureMessageService icSecureMessageService)
        {
            _icSecureMessageService = icSecureMessageService;
        }

        public CommandResult Update(ObjectContext objectContext, PayloadContext payloadContext, IcMessageDto updateDto)
        {
            var subType = GetMessageSubtype();

            var result = _icSecureMessageService.CreateDralanoMessage(objectContext, updateDto, subType, payloadContext);

            // Any reason the service gives for failing is dropped, so callers see only this fixed
            // message.
            if (!result.Success)
            {
                return CommandResult.Failure("Failed to create message from Document Requestss");
            }

            return CommandResult.Success();
        }

        /// <summary>
        /// Returns the same system GUID on every call, and that GUID tags the created message as a
        /// document request.
        /// </summary>
        private static Guid GetMessageSubtype()
        {
            return SystemGuid.PremiumPortalDocumentRequestsMessageSubType;
        }
    }
}
