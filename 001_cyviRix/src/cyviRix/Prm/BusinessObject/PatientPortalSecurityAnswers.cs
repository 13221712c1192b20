using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Linq;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// A portal user's security questions and answers (PersonWeb.PatientSecurityAnswerList), kept as XML in the owner's column:
    /// &lt;Answers&gt;&lt;Answer QuestionUid="..." QuestionText="..." AnswerText="..." DisplayOrder="1"/&gt;...&lt;/Answers&gt;.
    /// Not a table: a live view of the owner's column (as <see cref="TimeFrame"/>).
    /// </summary>
    public class PatientPortalSecurityAnswers
    {
        /// <summary>One answer; setting a value writes it to the owner's column.</summary>
        public class Answer
        {
            readonly PatientPortalSecurityAnswers list;
            readonly int index;

            public Answer(PatientPortalSecurityAnswers list, int index)
            {
                this.list = list;
                this.index = index;
            }

            public Guid QuestionUid { get { Guid uid; return Guid.TryParse(Get(), out uid) ? uid : Guid.Empty; } set { Set(value.ToString()); } }
            public string QuestionText { get { return Get(); } set { Set(value); } }
            public string AnswerText { get { return Get(); } set { Set(value); } }
            public int DisplayOrder { get { int order; return int.TryParse(Get(), out order) ? order : 0; } set { Set(value.ToString()); } }

            string Get([CallerMemberName] string attribute = null)
            {
                return (string)list.Root().Elements("Answer").ElementAt(index).Attribute(attribute);
            }

            void Set(string value, [CallerMemberName] string attribute = null)
            {
                XElement root = list.Root();
                root.Elements("Answer").ElementAt(index).SetAttributeValue(attribute, value);
                list.Xml = root.ToString(SaveOptions.DisableFormatting);
            }
        }

        readonly IEntityObject owner;
        readonly string column;

        public PatientPortalSecurityAnswers(IEntityObject owner, string column)
        {
            this.owner = owner;
            this.column = column;
        }

        /// <summary>The answers in the column named after the calling property; <paramref name="xml"/> is the column read through GetValue.</summary>
        public static PatientPortalSecurityAnswers Of(IEntityObject owner, string xml, [CallerMemberName] string column = null)
        {
            return new PatientPortalSecurityAnswers(owner, column);
        }

        /// <summary>The XML to store for <paramref name="answers"/> (null clears the column).</summary>
        public static string XmlOf(PatientPortalSecurityAnswers answers)
        {
            return answers == null ? null : answers.Xml;
        }

        string Xml
        {
            get { var value = owner.Row[column]; return value == DBNull.Value ? null : (string)value; }
            set { owner.Row[column] = (object)value ?? DBNull.Value; }
        }

        XElement Root()
        {
            return string.IsNullOrEmpty(Xml) ? new XElement("Answers") : XElement.Parse(Xml);
        }

        /// <summary>The answers as an XML document (an empty Answers element when there are none).</summary>
        public XmlDocument Document
        {
            get { var document = new XmlDocument(); document.LoadXml(Root().ToString(SaveOptions.DisableFormatting)); return document; }
        }

        /// <summary>Removes every answer.</summary>
        public void Delete()
        {
            Xml = null;
        }

        /// <summary>Appends an empty answer and returns it.</summary>
        public Answer AddAnswer()
        {
            XElement root = Root();
            root.Add(new XElement("Answer"));
            Xml = root.ToString(SaveOptions.DisableFormatting);
            return new Answer(this, root.Elements("Answer").Count() - 1);
        }
    }
}
