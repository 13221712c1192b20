using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// The XML data of a row's column (a message's MessageDataXML, a medication's DataXML, eRxRequest or FormularyXML)
    /// as an object: read from the column once per row and column, changed in place, and written back to the column by
    /// <see cref="SetChanged"/>.
    /// </summary>
    public abstract class MessageDataXml
    {
        private static readonly ConditionalWeakTable<EntityObject, Dictionary<string, MessageDataXml>> Loaded = new ConditionalWeakTable<EntityObject, Dictionary<string, MessageDataXml>>();
        private EntityObject owner;
        private string column;

        /// <summary>
        /// The data of the column named after the calling property (null while the entity map reads the class);
        /// <paramref name="xml"/> is the column read through GetValue, which lets the entity map see the column.
        /// Entities declare it as <c>public MessageChangeRxData MessageDataXML { get { return MessageDataXml.Of&lt;MessageChangeRxData&gt;(this, GetValue&lt;string&gt;()); } }</c>.
        /// </summary>
        public static T Of<T>(EntityObject owner, string xml, [CallerMemberName] string column = null) where T : MessageDataXml, new()
        {
            return owner.Row == null ? null : Get<T>(owner, column);
        }

        /// <summary>The data of the row's column, read from its XML (or new when the column is empty).</summary>
        public static T Get<T>(EntityObject owner, string column = "MessageDataXML") where T : MessageDataXml, new()
        {
            var loaded = Loaded.GetOrCreateValue(owner);
            MessageDataXml data;
            if (!loaded.TryGetValue(column, out data))
            {
                string xml = owner.Row[column] as string;
                data = string.IsNullOrEmpty(xml) ? new T() : (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(xml));
                data.owner = owner;
                data.column = column;
                loaded.Add(column, data);
            }
            return (T)data;
        }

        /// <summary>Makes <paramref name="data"/> the data of the row's column and writes it to the column.</summary>
        public static void Set(EntityObject owner, MessageDataXml data, string column)
        {
            var loaded = Loaded.GetOrCreateValue(owner);
            loaded.Remove(column);
            if (data == null)
            {
                owner.Row[column] = DBNull.Value;
                return;
            }
            data.owner = owner;
            data.column = column;
            loaded.Add(column, data);
            data.SetChanged();
        }

        /// <summary>The data of the row as read so far (its MessageDataXML when several columns were read), or null when none was read.</summary>
        public static MessageDataXml Find(EntityObject owner)
        {
            Dictionary<string, MessageDataXml> loaded;
            MessageDataXml data;
            if (!Loaded.TryGetValue(owner, out loaded))
                return null;
            return loaded.TryGetValue("MessageDataXML", out data) ? data : loaded.Values.FirstOrDefault();
        }

        /// <summary>Writes the data back to the row's column when <paramref name="changed"/> is true.</summary>
        public void SetChanged(bool changed = true)
        {
            if (changed && owner != null)
            {
                owner.Row[column] = ToXml();
            }
        }

        /// <summary>Writes this data (of <paramref name="child"/>) into the same column of <paramref name="parent"/>, the row in the parent context.</summary>
        public void CopyToParentContext(EntityObject child, EntityObject parent)
        {
            SetChanged();
            Dictionary<string, MessageDataXml> parentData;
            if (Loaded.TryGetValue(parent, out parentData))
            {
                parentData.Remove(column ?? "MessageDataXML");
            }
            parent.Row[column ?? "MessageDataXML"] = ToXml();
        }

        public string ToXml()
        {
            using (StringWriter writer = new StringWriter())
            {
                new XmlSerializer(GetType()).Serialize(writer, this);
                return writer.ToString();
            }
        }
    }
}
