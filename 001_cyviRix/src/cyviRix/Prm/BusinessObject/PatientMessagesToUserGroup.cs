using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// The routing of patient messages to user groups, kept as XML in a column (PracticeSettings and
    /// Provider RoutePatientMessages): one PatientMessage element per message type and subtype, with
    /// the MessageTypeUid, MessageSubTypeUid, MessageSubTypeName and UserGroupUid attributes.
    /// </summary>
    public class PatientMessagesToUserGroup
    {
        private readonly string xml;

        public PatientMessagesToUserGroup(string xml)
        {
            this.xml = xml;
            PatientMessages = XDocument.Parse(xml).Descendants("PatientMessage").Select(e => new PatientMessage
            {
                MessageTypeUid = ReadGuid(e, "MessageTypeUid"),
                MessageSubTypeUid = ReadGuid(e, "MessageSubTypeUid"),
                MessageSubTypeName = (string)e.Attribute("MessageSubTypeName"),
                UserGroupUid = ReadGuid(e, "UserGroupUid")
            }).ToList();
        }

        public List<PatientMessage> PatientMessages { get; private set; }

        /// <summary>The routing read from the column text; null for an empty column.</summary>
        public static PatientMessagesToUserGroup FromXml(string xml)
        {
            return string.IsNullOrWhiteSpace(xml) ? null : new PatientMessagesToUserGroup(xml);
        }

        /// <summary>The XML text the routing was read from.</summary>
        public override string ToString()
        {
            return xml;
        }

        private static Guid ReadGuid(XElement element, string name)
        {
            Guid value;
            XAttribute attribute = element.Attribute(name);
            return attribute != null && Guid.TryParse(attribute.Value, out value) ? value : Guid.Empty;
        }

        public class PatientMessage : GeneralObject
        {
            public Guid MessageTypeUid { get; set; }
            public Guid MessageSubTypeUid { get; set; }
            public string MessageSubTypeName { get; set; }
            public Guid UserGroupUid { get; set; }
        }
    }
}
