/*
 * Builds the text message send arguments for one patient message from its send-to-patient context.
 */
using Neo.Core;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.BehavioralHealth;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.BehavioralHealth.Message.TextMessage
{
    public interface ISendTextMessageArgumentsCreator
    {
        TextMessageSendArguments Create(SendMessageToPatientContext sendMessageToPatientContext);
    }
}
