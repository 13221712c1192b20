/*
 * Creates a secure message for a generic appointment request by passing both contexts and the DTO
 * to the injected secure message service under the generic-appointment subtype. It then reports a
 * plain success or a fixed-text failure, depending on the service's Success flag.
 */
using System;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.InteliChart.Messages;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public class GenericAppointmentRequestsUpdate : IGenericAppointmentRequestsUpdate
    {
        private readonly IIcSecureMessageService _icSecureMessageService;

        public GenericAppointmentRequestsUpdate(IIcSecureMessageService icSecureMessageService)
        {
            _icSecureMessageService = icSecureMessageService;
        }

        public CommandResult Update(ObjectContext objectContext, PayloadContext payloadContext, IcMessageDto updateDto)
        {
            var subType = GetMessageSubtype();

            // Both contexts and the DTO go to the service unchanged, and this class adds only the
            // subtype.
            var result = _icSecureMessageService.CreateDralanoMessage(objectContext, updateDto, subType, payloadContext);

            if (!result.Success)
            {
                return CommandResult.Failure("Failed to create message from Generic Appointment Request");
            }

            return CommandResult.Success();
        }

        private static Guid GetMessageSubtype()
        {
            return SystemGuid.PremiumPortalGenericAppointmentMessageSubType;
        }
    }
}
