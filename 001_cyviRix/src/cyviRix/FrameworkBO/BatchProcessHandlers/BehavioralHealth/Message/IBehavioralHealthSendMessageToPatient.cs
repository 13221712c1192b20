/*
 * Sends one message to a patient from a context; MessageType names the kind the implementation
 * handles.
 */
namespace cyviRix.FrameworkBO.BatchProcessHandlers.BehavioralHealth.Message
{
    public interface IBehavioralHealthSendMessageToPatient
    {
        string MessageType { get; set; }

        void SendMessage(SendMessageToPatientContext sendMessageToPatientContext);
    }
}
