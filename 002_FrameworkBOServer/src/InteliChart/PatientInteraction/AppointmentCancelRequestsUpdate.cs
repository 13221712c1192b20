/*
 * Turns an incoming appointment cancel request into a secure message. Update hands the caller's
 * object context, payload context and message DTO to the injected secure message service under a
 * fixed cancel-request subtype. It then reduces the service's result to a plain success or to a
 * failure with a fixed text.
 */
using System;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.InteliChart.Messages;
using FrameworkBO.Server.InteliChart.Models;
using Neo.Core;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public class AppointmentCancelRequestsUpdate : IAppointmentCancelRequestsUpdate
    {
        private readonly IIcSecureMessageService _icSecureMessageService;

        public AppointmentCancelRequestsUpdate(IIcSecureMessageService icSecureMessageService)
        {
            _icSecureMessageService = icSecureMessageService;
        }

        public CommandResult Update(ObjectContext objectContext, PayloadContext payloadContext, IcMessageDto updateDto)
        {
            var subType = GetMessageSubtype();

            var result = _icSecureMessageService.CreateDralanoMessage(objectContext, updateDto, subType, payloadContext);

            // Only the Success flag of the service result is read, so any detail the service
            // reports about a failure is not passed on.
            if (!result.Success)
            {
                return CommandResult.Failure("Failed to create message from Appointment Cancel Request");
            }

            return CommandResult.Success();
        }

        private static Guid GetMessageSubtype()
        {
            return SystemGuid.PremiumPortalAppointmentCancelRequestSubType;
        }
    }
}
