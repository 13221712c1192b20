using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class Message_System_Notification : EntityObject
    {
        public Guid Message_System_NotificationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Header { get { return GetValue<string>(); } set { SetValue(value); } }
        public string MessageDataXML { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid MessageSubTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
