/*
 * Builds the email send arguments for one patient message from its send-to-patient context.
 */
using Neo.Core;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.BehavioralHealth;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.BehavioralHealth.Message.EmailMessage
{
    public interface ISendEmailArgumentsCreator
    {
        EmailSendAguments Create(SendMessageToPatientContext sendMessageToPatientContext);
    }
}
