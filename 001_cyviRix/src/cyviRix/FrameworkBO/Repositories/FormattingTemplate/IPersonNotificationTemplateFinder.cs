using System;
using Neo.Core;

namespace cyviRix.FrameworkBO.Repositories.FormattingTemplate
{
    /// <summary>
    /// Retrieves a formatting template for a person notification.
    /// </summary>
    public interface IPersonNotificationTemplateFinder
    {
        /// <summary>
        /// Fetches the UID of the plain text formatting template based on the provided template UID.
        /// </summary>
        /// <param name="context">The object context.</param>
        /// <param name="templateUid">The UID of the template.</param>
        /// <returns>The UID of the plain text formatting template.</returns>
        Guid FetchPlainTextTemplateUid(ObjectContext context, Guid templateUid);

        /// <summary>
        /// Fetches the UID of the RTF template for a given template UID.
        /// </summary>
        /// <param name="context">The ObjectContext object.</param>
        /// <param name="templateUid">The UID of the template.</param>
        /// <returns>The UID of the RTF template.</returns>
        Guid FetchRtfTemplateUid(ObjectContext context, Guid templateUid);
    }
}
