using System;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>The data of a transmission error message (MessageDataXML of Message_Electronic_Transmission_Error): what was sent.</summary>
    public class MessageElectronicTransmissionErrorData : MessageDataXml
    {
        /// <summary>The kind of eRx message that failed (SystemGuid.eRxMessageType_*).</summary>
        public Guid eRxMessageTypeUid { get; set; }
        /// <summary>The message the failed transmission answered, if any.</summary>
        public Guid MessageUid { get; set; }
        public Guid? RelVisitMedicationUid { get; set; }
        public bool? isEPCS { get; set; }
    }
}
