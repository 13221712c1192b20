/*
 * Returns the patient message sender that matches a message type string, so callers can choose the
 * sender at run time.
 */
using Neo.Core;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.BehavioralHealth;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.BehavioralHealth.Message
{
	public interface IBehavioralHealthSendMessageToPatientFactory
    {
        IBehavioralHealthSendMessageToPatient GetInstanceByMessageType(string messageType);
    }
}
