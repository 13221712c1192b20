/*
 * Declares the invite-to-call operations: reading participants, listing a person's appointments,
 * uninviting a person from a list of appointments, and updating or validating participant sets.
 * Each call takes a database context and a request object and returns a CommandResult wrapping its
 * response.
 */
using AppService.Core.Models.InviteToCall;
using AppService.Frameworks.Validation;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces.InviteToCall
{
    public interface IInviteToCallService
    {
        CommandResult<InviteToCallGetParticipantsResultDto> GetParticipants(ObjectContext context, InviteToCallGetParticipantsRequestDto request);

        CommandResult<InviteToCallGetAppointmentListByPersonResponseDto> GetAppointmentListByPerson(ObjectContext context, InviteToCallGetAppointmentListByPersonRequestDto request);

        CommandResult<InviteToCallUninvitePersonFromAppointmentListResponseDto> UninvitePersonFromAppointmentList(ObjectContext objectContext, InviteToCallUninvitePersonFromAppointmentListRequestDto request);

        CommandResult<InviteToCallParticipantsResultDto> UpdateParticipants(ObjectContext context, InviteToCallParticipantsRequestDto request);

        /// <summary>
        /// ValidateParticipants is overloaded by request type, with the second keyed by patient ID,
        /// and it shares its result type with UpdateParticipants.
        /// </summary>
        CommandResult<InviteToCallParticipantsResultDto> ValidateParticipants(ObjectContext context, InviteToCallParticipantsRequestDto request);
        CommandResult<InviteToCallParticipantsResultDto> ValidateParticipants(ObjectContext context, InviteToCallParticipantsByPatientIdRequestDto request);
    }
}
