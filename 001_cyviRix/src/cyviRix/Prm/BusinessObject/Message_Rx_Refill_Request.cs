/*
 * A Message whose stored XML string is read back, with no setter, as MessageRxRefillData through
 * MessageDataXml.Of.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class Message_Rx_Refill_Request : Message
    {
        public Guid Message_Rx_Refill_RequestUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public new MessageRxRefillData MessageDataXML { get { return MessageDataXml.Of<MessageRxRefillData>(this, GetValue<string>()); } }
    }
}
