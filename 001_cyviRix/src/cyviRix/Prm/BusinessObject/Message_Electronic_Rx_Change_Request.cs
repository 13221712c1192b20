/*
 * A Message whose stored XML string is parsed into MessageChangeRxData through MessageDataXml.Of;
 * the hiding MessageDataXML has no setter.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class Message_Electronic_Rx_Change_Request : Message
    {
        public Guid Message_Electronic_Rx_Change_RequestUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public new MessageChangeRxData MessageDataXML { get { return MessageDataXml.Of<MessageChangeRxData>(this, GetValue<string>()); } }
    }
}
