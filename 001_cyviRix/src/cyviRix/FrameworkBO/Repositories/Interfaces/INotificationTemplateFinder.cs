using cyviRix.Framework;
using cyviRix.Framework.Reporting;
using cyviRix.FrameworkBO.FormattingTemplates;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using Neo.Core;

namespace cyviRix.FrameworkBO.Repositories.Interfaces
{
    /// <summary>
    /// Maps a formatting template to its RTF and text forms and to its notification templates.
    /// </summary>
    public interface INotificationTemplateFinder
    {
        /// <summary>
        /// Returns the identifier of the RTF form of the template.
        /// </summary>
        FormattingTemplateIdentifier GetRtfFormattingTemplateId(FormattingTemplateIdentifier formattingTemplateId);

        /// <summary>
        /// Returns the identifier of the plain text form of the template.
        /// </summary>
        FormattingTemplateIdentifier GetTextFormattingTemplateId(FormattingTemplateIdentifier formattingTemplateId);

        /// <summary>
        /// Uses the provided <code>formattingTemplateIdentifier</code> to retrieve applicable notification template identifiers.
        /// </summary>
        /// <param name="formattingTemplateId">Identifies the formatting template used to determine which notification templates are applicable.</param>
        /// <remarks>
        /// The <code>formattingTemplateIdentifier.TemplateUid</code> does not need to be provided unless the formatting template identifier is for a letter in the analytics tables.
        /// The properties <code>SecurityUserUid</code> and <code>ServiceSiteUid</code> are for editing templates and are not used for retrieving the notification template identifiers.
        /// </remarks>
        /// <returns>Returns information about applicable notification templates</returns>
        NotificationTemplateIdentifiers GetNotificationTemplateIdentifiers(FormattingTemplateIdentifier formattingTemplateId);
    }
}
