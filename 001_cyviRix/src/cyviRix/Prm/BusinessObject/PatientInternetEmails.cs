using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// The patient e-mail settings of a practice or a provider (PracticeSettings.PatientEmails, Provider.PatientEmails), kept as
    /// XML in the owner's column: &lt;PatientEmails&gt;&lt;PatientEmail Name="ENABLE_PATIENT_EMAIL" Checked="true"
    /// FormattingTemplateUid="..."/&gt;...&lt;/PatientEmails&gt;. Not a table: read from the owner's column (as <see cref="TimeFrame"/>).
    /// </summary>
    public class PatientInternetEmails
    {
        /// <summary>One setting: a named e-mail (or switch), whether it is on, and the template it is sent with.</summary>
        public class PatientEmail
        {
            readonly XElement element;

            public PatientEmail(XElement element)
            {
                this.element = element;
            }

            public string Name { get { return (string)element.Attribute("Name") ?? string.Empty; } }
            public bool? Checked { get { return (bool?)element.Attribute("Checked"); } }
            public Guid FormattingTemplateUid { get { var value = (string)element.Attribute("FormattingTemplateUid"); Guid uid; return Guid.TryParse(value, out uid) ? uid : Guid.Empty; } }

            /// <summary>True when the setting has no value for <paramref name="attribute"/>.</summary>
            public bool IsDBNullValue(string attribute) { return element.Attribute(attribute) == null; }
        }

        readonly IEntityObject owner;
        readonly string column;

        public PatientInternetEmails(IEntityObject owner, string column)
        {
            this.owner = owner;
            this.column = column;
        }

        /// <summary>The settings in the column named after the calling property; <paramref name="xml"/> is the column read through GetValue.</summary>
        public static PatientInternetEmails Of(IEntityObject owner, string xml, [CallerMemberName] string column = null)
        {
            return new PatientInternetEmails(owner, column);
        }

        /// <summary>The settings, in the order they are kept (none when the column is empty).</summary>
        public List<PatientEmail> PatientEmails
        {
            get
            {
                var value = owner.Row[column];
                if (value == DBNull.Value || string.IsNullOrEmpty((string)value))
                    return new List<PatientEmail>();
                return XElement.Parse((string)value).Elements("PatientEmail").Select(e => new PatientEmail(e)).ToList();
            }
        }
    }
}
