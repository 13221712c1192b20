/*
 * Declares a service contract whose two operations both take an ObjectContext and the same
 * update-command type.
 */
namespace cyviRix.FrameworkBO.Interfaces.Messages
{
    using AppService.Core.Models.Messages;

    using AppService.Frameworks.Validation;

    using Neo.Core;



    public interface IAttachmentApprovalMesageService
    {
        /// <summary>
        /// This is the only member that also receives the current user.
        /// </summary>
        CommandResult<AttachmentApprovalMessageDto> UpdateMessageAA(ObjectContext objectContext, AppService.Core.Models.Messages.Commands.UpdateAAMessageCommandDto command, Framework.Context.CurrentUserDto user);

        /// <summary>
        /// Returns a plain string rather than a CommandResult.
        /// </summary>
        string updateMinutesLogForDeleted(ObjectContext objectContext, AppService.Core.Models.Messages.Commands.UpdateAAMessageCommandDto commandDto);
    }
}
