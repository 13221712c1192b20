using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// A list of keys with names kept as XML in an entity's column (ListMessageRouting.RoutingUserXML,
    /// ListUserSetting.ClinicalNoteTypes, ...): &lt;items&gt;&lt;item Uid="..." Name="..."/&gt;...&lt;/items&gt;. Not a table: read from
    /// the owner's column. Entities declare it as
    /// <c>public UidList RoutingUserXML { get { return UidList.Of(this, GetValue&lt;string&gt;()); } set { SetValue(UidList.XmlOf(value)); } }</c>.
    /// </summary>
    public class UidList
    {
        /// <summary>One key of the list.</summary>
        public class item
        {
            public Guid Uid { get; set; }
            public string Name { get; set; }
        }

        readonly IEntityObject owner;
        readonly string column;

        public UidList(IEntityObject owner, string column)
        {
            this.owner = owner;
            this.column = column;
        }

        /// <summary>The list in the column named after the calling property; <paramref name="xml"/> is the column read through GetValue, which lets the entity map see the column.</summary>
        public static UidList Of(IEntityObject owner, string xml, [CallerMemberName] string column = null)
        {
            return new UidList(owner, column);
        }

        /// <summary>The XML to store for <paramref name="list"/> (null clears the column).</summary>
        public static string XmlOf(UidList list)
        {
            return list == null ? null : list.Xml;
        }

        /// <summary>The owner's column as it stands, null when empty.</summary>
        public string Xml
        {
            get
            {
                var value = owner.Row[column];
                return value == DBNull.Value || string.IsNullOrEmpty((string)value) ? null : (string)value;
            }
        }

        /// <summary>The column as a document (an empty &lt;items/&gt; when the column is empty).</summary>
        public XmlDocument Document
        {
            get
            {
                var document = new XmlDocument();
                document.LoadXml(Xml ?? "<items/>");
                return document;
            }
        }

        /// <summary>The items of the list, in order.</summary>
        public List<item> Items
        {
            get
            {
                return Document.SelectNodes("items/item").Cast<XmlElement>()
                    .Select(e => { Guid uid; Guid.TryParse(e.GetAttribute("Uid"), out uid); return new item { Uid = uid, Name = e.HasAttribute("Name") ? e.GetAttribute("Name") : null }; })
                    .ToList();
            }
        }
    }
}
