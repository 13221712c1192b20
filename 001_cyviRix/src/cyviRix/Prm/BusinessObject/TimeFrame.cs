using System;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Linq;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// A time frame of an entity (when a procedure was performed, a problem began, a relative was born, ...), kept as XML in
    /// the entity's column of that name: &lt;TimeFrame TimeFrameUid="..." Answer="..." Value="..." FuzzyDate="..."/&gt;.
    /// Not a table: a live view of the owner's column (as <see cref="Phone"/>). Entities declare it as
    /// <c>public TimeFrame OnsetTimeFrame { get { return TimeFrame.Of(this, GetValue&lt;string&gt;()); } set { SetValue(TimeFrame.XmlOf(value)); } }</c>.
    /// </summary>
    public class TimeFrame
    {
        readonly IEntityObject owner;
        readonly string column;

        public TimeFrame(IEntityObject owner, string column)
        {
            this.owner = owner;
            this.column = column;
        }

        /// <summary>The time frame in the column named after the calling property; <paramref name="xml"/> is the column read through GetValue, which lets the entity map see the column.</summary>
        public static TimeFrame Of(IEntityObject owner, string xml, [CallerMemberName] string column = null)
        {
            return new TimeFrame(owner, column);
        }

        /// <summary>The XML to store for <paramref name="timeFrame"/> (null clears the column).</summary>
        public static string XmlOf(TimeFrame timeFrame)
        {
            return timeFrame == null ? null : timeFrame.Xml;
        }

        /// <summary>The owner's column as it stands, null when empty.</summary>
        public string Xml
        {
            get
            {
                var value = owner.Row[column];
                return value == DBNull.Value || string.IsNullOrEmpty((string)value) ? null : (string)value;
            }
            private set { owner.Row[column] = (object)value ?? DBNull.Value; }
        }

        /// <summary>The ListTimeFrame chosen (the kind of frame), null when none.</summary>
        public Guid? TimeFrameUid { get { Guid uid; return Guid.TryParse(Get(), out uid) ? uid : (Guid?)null; } set { Set(value.HasValue ? value.Value.ToString() : null); } }
        /// <summary>The text shown for the frame.</summary>
        public string Answer { get { return Get(); } set { Set(value); } }
        /// <summary>The value entered for the frame.</summary>
        public string Value { get { return Get(); } set { Set(value); } }
        /// <summary>The date the frame stands for, when it has one.</summary>
        public DateTime? FuzzyDate
        {
            get { var text = Get(); return text == null ? (DateTime?)null : XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.RoundtripKind); }
            set { Set(value.HasValue ? XmlConvert.ToString(value.Value, XmlDateTimeSerializationMode.RoundtripKind) : null); }
        }

        string Get([CallerMemberName] string attribute = null)
        {
            var xml = Xml;
            var value = xml == null ? null : XElement.Parse(xml).Attribute(attribute);
            return value == null ? null : value.Value;
        }

        void Set(string value, [CallerMemberName] string attribute = null)
        {
            var xml = Xml;
            var element = xml == null ? new XElement("TimeFrame") : XElement.Parse(xml);
            element.SetAttributeValue(attribute, value);
            Xml = element.HasAttributes ? element.ToString(SaveOptions.DisableFormatting) : null;
        }
    }
}
