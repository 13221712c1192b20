/*
 * A Message whose MessageDataXML hides the base one and parses the stored string as
 * MessageElectronicTransmissionErrorData; here it can be read but not set.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class Message_Electronic_Transmission_Error : Message
    {
        public new MessageElectronicTransmissionErrorData MessageDataXML { get { return MessageDataXml.Of<MessageElectronicTransmissionErrorData>(this, GetValue<string>()); } }
        public Guid Message_Electronic_Transmission_ErrorUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
