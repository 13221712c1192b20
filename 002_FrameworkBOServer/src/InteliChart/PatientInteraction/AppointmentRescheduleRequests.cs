/*
 * Turns an incoming appointment reschedule request into a secure message by passing both contexts
 * and the message DTO to the injected secure message service under the reschedule-request subtype.
 * It then maps the service's outcome to a plain success or to a failure with a fixed text.
 */
using System;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.InteliChart.Messages;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public class AppointmentRescheduleRequests : IAppointmentRescheduleRequests
    {
        private readonly IIcSecureMessageService _icSecureMessageService;

        public AppointmentRescheduleRequests(IIcSecureMessageService icSecureMessageService)
        {
            _icSecureMessageService = icSecureMessageService;
        }

        public CommandResult Update(ObjectContext objectContext, PayloadContext payloadContext, IcMessageDto updateDto)
        {
            var subType = GetMessageSubtype();

            var result = _icSecureMessageService.CreateDralanoMessage(objectContext, updateDto, subType, payloadContext);

            if (!result.Success)
            {
                return CommandResult.Failure("Failed to create message from Appointment Reschedule Request");
            }

            return CommandResult.Success();
        }

        /// <summary>
        /// The subtype is one fixed system GUID, so every message built through this class carries
        /// the same reschedule-request subtype.
        /// </summary>
        private static Guid GetMessageSubtype()
        {
            return SystemGuid.PremiumPortalAppointmentRescheduleRequestSubType;
        }
    }
}
