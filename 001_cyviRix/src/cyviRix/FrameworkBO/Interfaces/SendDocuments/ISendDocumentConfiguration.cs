/*
 * Turns setup data and the current user into SendDocumentSendData, with one call per channel:
 * direct, fax and secure message. Each call returns a CommandResult, so configuration can fail for
 * one channel alone.
 */
using AppService.Frameworks.Validation;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces.SendDocuments
{
    using Framework.Context;
    using cyviRix.FrameworkBO.Services.SendDocuments.Models;
    public interface ISendDocumentConfiguration
    {
        /// <summary>
        /// All three calls share one signature, so a further channel would take one more method of
        /// the same shape.
        /// </summary>
        CommandResult<SendDocumentSendData> ConfigureDirectSendData(
            ObjectContext objectContext,
            SendDocumentSetupData setupData,
            CurrentUserDto currentUserDto);

        CommandResult<SendDocumentSendData> ConfigureFaxSendData(
            ObjectContext objectContext,
            SendDocumentSetupData setupData,
            CurrentUserDto currentUserDto);

        CommandResult<SendDocumentSendData> ConfigureSecureMessageSendData(
            ObjectContext objectContext,
            SendDocumentSetupData setupData,
            CurrentUserDto currentUserDto);
    }
}
