/*
 * Formatting template entity, with its factory. Its stored Template and TemplateParameters are
 * text. ParseTemplateParameters reads the parameters as XML and copies four print settings into
 * get-only properties. Those properties hold their defaults until the method is called, and they
 * are not refreshed when TemplateParameters changes. Call the method again after any change.
 */
using System;
using System.Xml.Linq;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListFormattingTemplate : EntityObject
    {
        public Guid FormattingTemplateUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Nullable, so a template that has no primary template can hold null here instead of
        /// Guid.Empty.
        /// </summary>
        public Guid? AuxiliaryLinkToPrimaryFormattingTemplateUid { get { return GetValue<Guid?>(); } set { SetValue(value); } }
        public bool IsPersonNotification { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsPersonNotificationConfigured { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsTextCompatible { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool QualifiesAsClinicalSummary { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool RequireAudit { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string RootObjectType { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Template { get { return GetValue<string>(); } set { SetValue(value); } }
        public string TemplateParameters { get { return GetValue<string>(); } set { SetValue(value); } }

        /// <summary>Print settings read from the TemplateParameters XML by ParseTemplateParameters (elements of the same names).</summary>
        public Guid HeaderTemplateUid { get; private set; }
        public string PageNumberLocation { get; private set; }
        public string PageNumberStyle { get; private set; }
        public bool SuppressLogo { get; private set; }

        /// <summary>
        /// Reads the direct child elements of the TemplateParameters root by name. The root's own
        /// name is never checked. Example:
        /// "&lt;P&gt;&lt;SuppressLogo&gt;1&lt;/SuppressLogo&gt;&lt;/P&gt;" sets SuppressLogo to
        /// true, HeaderTemplateUid to Guid.Empty, and both page number strings to null.
        /// </summary>
        public void ParseTemplateParameters()
        {
            // A null or empty TemplateParameters is treated as an empty root element, so every
            // setting falls back to its default. Text that is not well-formed XML makes
            // XElement.Parse throw, and no property is changed.
            XElement parms = string.IsNullOrEmpty(TemplateParameters) ? new XElement("TemplateParameters") : XElement.Parse(TemplateParameters);
            Guid header;
            // A missing element gives a null string, and a value that is not a Guid makes TryParse
            // fail. In both cases the result is Guid.Empty, not an exception.
            HeaderTemplateUid = Guid.TryParse((string)parms.Element("HeaderTemplateUid"), out header) ? header : Guid.Empty;
            // An absent element leaves PageNumberLocation and PageNumberStyle null, not empty.
            PageNumberLocation = (string)parms.Element("PageNumberLocation");
            PageNumberStyle = (string)parms.Element("PageNumberStyle");
            // An absent SuppressLogo element gives false. A present element whose text is not a
            // valid XML boolean (true, false, 1 or 0) makes the cast throw FormatException.
            SuppressLogo = (bool?)parms.Element("SuppressLogo") ?? false;
        }
    }

    public class ListFormattingTemplateFactory : ObjectFactory<ListFormattingTemplate>
    {
        public ListFormattingTemplateFactory(ObjectContext context) : base(context) { }
    }
}
