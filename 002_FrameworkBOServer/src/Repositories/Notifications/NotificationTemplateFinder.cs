/*
 * Resolves a formatting template identifier into the RTF and plain-text template identifiers used
 * for person notifications, leaving the actual lookups to the person notification template finder.
 * Each public method first rejects a null identifier, or one with an empty template or root object
 * uid, by returning defaults; otherwise it opens a default object context just for the lookup. A
 * found template uid is paired with the caller's root object uid, while an empty uid from the
 * finder becomes a default identifier. GetNotificationTemplateIdentifiers runs both lookups in one
 * shared context.
 */
using cyviRix.FrameworkBO.Repositories.FormattingTemplate;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.Framework.Exceptions;
using cyviRix.Prm.BusinessObject;
using System;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.FormattingTemplates;

namespace FrameworkBO.Server.Repositories.Notifications
{
    public class NotificationTemplateFinder : INotificationTemplateFinder
    {
        private readonly IAppServerDbContext appServerDbContext;
        private readonly IPersonNotificationTemplateFinder personNotificationTemplateFinder;

        public NotificationTemplateFinder(IAppServerDbContext appServerDbContext, IPersonNotificationTemplateFinder personNotificationTemplateFinder)
        {
            this.personNotificationTemplateFinder = personNotificationTemplateFinder;
            this.appServerDbContext = appServerDbContext;
        }

        /// <summary>
        /// Returns default identifiers if not found
        /// </summary>
        /// <param name="formattingTemplateId"></param>
        /// <returns>Response with identifier</returns>
        public NotificationTemplateIdentifiers GetNotificationTemplateIdentifiers(FormattingTemplateIdentifier formattingTemplateId)
        {
            // Starts with default Rtf and Text values, which is what callers get back when the
            // input is rejected.
            var identifiers = new NotificationTemplateIdentifiers();

            // Both uids must be set. For example, a valid template uid with an empty root object
            // uid still returns defaults without opening a context.
            if (formattingTemplateId == null || formattingTemplateId.FormattingTemplateUid == Guid.Empty || formattingTemplateId.RootObjectUid == Guid.Empty)
            {
                return identifiers;
            }

            // One context serves both lookups, so only a single context is created for the pair.
            using (var objectContext = appServerDbContext.GetDefaultObjectContext("NotificationTemplateFinder.GetRtfFormattingTemplateId"))
            {
                identifiers.Rtf = GetRtfFormattingTemplateId(objectContext, formattingTemplateId);
                identifiers.Text = GetTextFormattingTemplateId(objectContext, formattingTemplateId);
            }

            return identifiers;
        }

        /// <summary>
        /// Returns default FormattingTemplateIdentifier if not found
        /// </summary>
        /// <param name="formattingTemplateId"></param>
        /// <returns>Response with identifier</returns>
        public FormattingTemplateIdentifier GetRtfFormattingTemplateId(FormattingTemplateIdentifier formattingTemplateId)
        {
            // Same guard as GetNotificationTemplateIdentifiers, but here the rejected case returns
            // a single default identifier.
            if (formattingTemplateId == null || formattingTemplateId.FormattingTemplateUid == Guid.Empty || formattingTemplateId.RootObjectUid == Guid.Empty)
            {
                return new FormattingTemplateIdentifier();
            }

            using (var objectContext = appServerDbContext.GetDefaultObjectContext("NotificationTemplateFinder.GetRtfFormattingTemplateId"))
            {
                return GetRtfFormattingTemplateId(objectContext, formattingTemplateId);
            }
        }


        /// <summary>
        /// Returns default FormattingTemplateIdentifier if not found
        /// </summary>
        /// <param name="formattingTemplateId"></param>
        /// <returns>Response with identifier</returns>
        public FormattingTemplateIdentifier GetTextFormattingTemplateId(FormattingTemplateIdentifier formattingTemplateId)
        {
            if (formattingTemplateId == null || formattingTemplateId.FormattingTemplateUid == Guid.Empty || formattingTemplateId.RootObjectUid == Guid.Empty)
            {
                return new FormattingTemplateIdentifier();
            }

            using (var objectContext = appServerDbContext.GetDefaultObjectContext("NotificationTemplateFinder.GetTextFormattingTemplateId"))
            {
                return GetTextFormattingTemplateId(objectContext, formattingTemplateId);
            }
        }

        /// <summary>
        /// This overload takes a context and is used by the public methods once the input has been
        /// checked; the caller owns and disposes the context.
        /// </summary>
        private FormattingTemplateIdentifier GetRtfFormattingTemplateId(Neo.Core.ObjectContext objectContext, FormattingTemplateIdentifier formattingTemplateId)
        {
            var templateUid = GetFormattingTemplateUidForRtfDocument(objectContext, formattingTemplateId);

            if (templateUid == Guid.Empty)
            {
                return new FormattingTemplateIdentifier();
            }
            else
            {
                // Only the template uid changes and the root object uid is carried over: source
                // template A with root R becomes found template B with root R.
                return new FormattingTemplateIdentifier
                {
                    FormattingTemplateUid = templateUid,
                    RootObjectUid = formattingTemplateId.RootObjectUid,
                };
            }
        }

        /// <summary>
        /// Text counterpart of the RTF overload: an empty uid from the text lookup yields a default
        /// identifier.
        /// </summary>
        private FormattingTemplateIdentifier GetTextFormattingTemplateId(Neo.Core.ObjectContext objectContext, FormattingTemplateIdentifier formattingTemplateId)
        { 
            var templateUid = GetFormattingTemplateUidForTextDocument(objectContext, formattingTemplateId);

            if (templateUid == Guid.Empty)
            {
                return new FormattingTemplateIdentifier();
            }
            else
            {
                return new FormattingTemplateIdentifier
                {
                    FormattingTemplateUid = templateUid,
                    RootObjectUid = formattingTemplateId.RootObjectUid,
                };
            }
        }


        #region Rtf Person

        /// <summary>
        /// Returns any non-empty uid the person finder supplies, otherwise Guid.Empty, which the
        /// caller turns into a default identifier.
        /// </summary>
        private Guid GetFormattingTemplateUidForRtfDocument(Neo.Core.ObjectContext objectContext, FormattingTemplateIdentifier formattingTemplateId)
        {
            var templateUid = personNotificationTemplateFinder.FetchRtfTemplateUid(objectContext, formattingTemplateId.FormattingTemplateUid);
            if (templateUid != Guid.Empty)
            {
                return templateUid;
            }

            // Do not add additional conditions, all of which will do text or PDF, should never get here
            return Guid.Empty;
        }

		#endregion

		#region Text Person

		/// <summary>
		/// Same as the RTF lookup, but asks the person finder for the plain-text template instead.
		/// </summary>
		private Guid GetFormattingTemplateUidForTextDocument(Neo.Core.ObjectContext objectContext, FormattingTemplateIdentifier formattingTemplateId)
        {
            var templateUid = personNotificationTemplateFinder.FetchPlainTextTemplateUid(objectContext,
                formattingTemplateId.FormattingTemplateUid);

            if (templateUid != Guid.Empty)
            {
                return templateUid;
            }

            // Do not add additional conditions, all of which will do text or PDF, should never get here
            return Guid.Empty;
        }

		#endregion
	}
}
