/*
 * Declares processing of one outgoing message over a transmission, which yields its HL7 status.
 */
using PRM = cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IInterfaceTransmission
    {
        PRM.HL7MessageStatus ProcessTransmission(PRM.MessageTransmission messageTransmission, PRM.MessagesToSend message);
    }
}
