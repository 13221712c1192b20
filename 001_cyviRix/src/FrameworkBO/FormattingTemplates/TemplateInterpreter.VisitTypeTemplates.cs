using System;
using System.Xml;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.FormattingTemplates
{
    public partial class TemplateInterpreter
    {
        /// <summary>
        /// The formatting template a user's clinical note type settings name for a visit type in one use
        /// ("rpn", "completechart", "patientportal", ...): the settings item whose Uid is the visit type
        /// carries one attribute per use, holding the template's uid. Without such an item or attribute the
        /// default template is returned.
        /// </summary>
        public static Guid GetTemplateForVisitType(UidList settings, Guid visitType, string use, Guid defaultTemplate)
        {
            if (settings == null)
            {
                return defaultTemplate;
            }
            foreach (XmlElement item in settings.Document.SelectNodes("items/item"))
            {
                Guid uid;
                if (!Guid.TryParse(item.GetAttribute("Uid"), out uid) || uid != visitType)
                {
                    continue;
                }
                Guid template;
                foreach (XmlAttribute attribute in item.Attributes)
                {
                    if (string.Equals(attribute.Name, use, StringComparison.OrdinalIgnoreCase) && Guid.TryParse(attribute.Value, out template) && template != Guid.Empty)
                    {
                        return template;
                    }
                }
            }
            return defaultTemplate;
        }
    }
}
