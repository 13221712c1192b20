/*
 * Pairs an RTF and a plain-text formatting template identifier. The constructor creates both, so
 * neither is null on a new instance.
 */
using cyviRix.FrameworkBO.FormattingTemplates;

namespace cyviRix.FrameworkBO.Repositories.Models
{
    public class NotificationTemplateIdentifiers
    {
        public FormattingTemplateIdentifier Rtf { get; set; }

        public FormattingTemplateIdentifier Text { get; set; }

        public NotificationTemplateIdentifiers()
        {
            Rtf = new FormattingTemplateIdentifier();
            Text = new FormattingTemplateIdentifier();
        }
    }
}
