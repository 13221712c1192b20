/*
 * Converts a formatting template identifier into its RTF and plain-text counterparts, using
 * IPersonNotificationTemplateFinder and keeping the same root object uid. Each public method first
 * validates its input, then opens an object context and calls a private overload that takes the
 * context. Because of this, GetNotificationTemplateIdentifiers can run both lookups on a single
 * context. When a lookup yields Guid.Empty, the private overloads return an empty
 * FormattingTemplateIdentifier rather than null.
 */
using System;
using System.ServiceModel;
using FrameworkBO.MobileNeo;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.FormattingTemplates;
using cyviRix.FrameworkBO.Repositories.FormattingTemplate;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using Neo.Core;

namespace cyviRix.FrameworkBO.Repositories.Notifications
{
    public class NotificationTemplateFinder : INotificationTemplateFinder
    {
        readonly IDBContextProvider dbContextProvider;
        readonly IPersonNotificationTemplateFinder personNotificationTemplateFinder;

        public NotificationTemplateFinder(IDBContextProvider dbContextProvider, IPersonNotificationTemplateFinder personNotificationTemplateFinder)
        {
            this.personNotificationTemplateFinder = personNotificationTemplateFinder;
            this.dbContextProvider = dbContextProvider;
        }

        public NotificationTemplateIdentifiers GetNotificationTemplateIdentifiers(FormattingTemplateIdentifier formattingTemplateId)
        {
            NotificationTemplateIdentifiers identifiers = new NotificationTemplateIdentifiers();

            // A null identifier, or an empty template or root uid, returns the fresh identifiers
            // object unchanged, and no database context is opened.
            if (formattingTemplateId == null || formattingTemplateId.FormattingTemplateUid == Guid.Empty || formattingTemplateId.RootObjectUid == Guid.Empty)
            {
                return identifiers;
            }

            // Both lookups share this one context, so only one is opened per call. The label
            // passed names the RTF method even though the text lookup runs here too.
            using (ObjectContext objectContext = dbContextProvider.GetDefaultObjectContext("NotificationTemplateFinder.GetRtfFormattingTemplateId"))
            {
                // Each half is resolved independently, so one format can be found while the other
                // comes back as an empty identifier.
                identifiers.Rtf = GetRtfFormattingTemplateId(objectContext, formattingTemplateId);
                identifiers.Text = GetTextFormattingTemplateId(objectContext, formattingTemplateId);
            }

            return identifiers;
        }

        /// <summary>
        /// Opens a context for the RTF lookup alone. The validation is the same as above, but an
        /// invalid input yields an empty identifier instead of a containing object.
        /// </summary>
        public FormattingTemplateIdentifier GetRtfFormattingTemplateId(FormattingTemplateIdentifier formattingTemplateId)
        {
            if (formattingTemplateId == null || formattingTemplateId.FormattingTemplateUid == Guid.Empty || formattingTemplateId.RootObjectUid == Guid.Empty)
            {
                return new FormattingTemplateIdentifier();
            }

            using (ObjectContext objectContext = dbContextProvider.GetDefaultObjectContext("NotificationTemplateFinder.GetRtfFormattingTemplateId"))
            {
                return GetRtfFormattingTemplateId(objectContext, formattingTemplateId);
            }
        }

        /// <summary>
        /// This is the plain-text counterpart of the single-lookup RTF method, with the same
        /// validation and its own context.
        /// </summary>
        public FormattingTemplateIdentifier GetTextFormattingTemplateId(FormattingTemplateIdentifier formattingTemplateId)
        {
            if (formattingTemplateId == null || formattingTemplateId.FormattingTemplateUid == Guid.Empty || formattingTemplateId.RootObjectUid == Guid.Empty)
            {
                return new FormattingTemplateIdentifier();
            }

            using (ObjectContext objectContext = dbContextProvider.GetDefaultObjectContext("NotificationTemplateFinder.GetTextFormattingTemplateId"))
            {
                return GetTextFormattingTemplateId(objectContext, formattingTemplateId);
            }
        }

        /// <summary>
        /// Example: for input {template A, root R}, if the finder maps A to B the result is {B, R}.
        /// If it returns Guid.Empty, the result is a new identifier with default fields.
        /// </summary>
        FormattingTemplateIdentifier GetRtfFormattingTemplateId(ObjectContext objectContext, FormattingTemplateIdentifier formattingTemplateId)
        {
            Guid rtfFormattingTemplateUid = GetFormattingTemplateUidForRtfDocument(objectContext, formattingTemplateId);
            if (rtfFormattingTemplateUid == Guid.Empty)
            {
                return new FormattingTemplateIdentifier();
            }

            // Only the template uid changes; the root object uid is copied from the input.
            FormattingTemplateIdentifier rtfFormattingTemplateIdentifier = new FormattingTemplateIdentifier
                                                                                {
                                                                                    FormattingTemplateUid = rtfFormattingTemplateUid,
                                                                                    RootObjectUid = formattingTemplateId.RootObjectUid
                                                                                };

            return rtfFormattingTemplateIdentifier;
        }

        /// <summary>
        /// This mirrors the RTF overload, using the plain-text lookup and the same {uid, root}
        /// pairing.
        /// </summary>
        FormattingTemplateIdentifier GetTextFormattingTemplateId(ObjectContext objectContext, FormattingTemplateIdentifier formattingTemplateId)
        {
            Guid textFormattingTemplateUid = GetFormattingTemplateUidForTextDocument(objectContext, formattingTemplateId);
            if (textFormattingTemplateUid == Guid.Empty)
            {
                return new FormattingTemplateIdentifier();
            }

            FormattingTemplateIdentifier textFormattingTemplateIdentifier = new FormattingTemplateIdentifier
            {
                FormattingTemplateUid = textFormattingTemplateUid,
                RootObjectUid = formattingTemplateId.RootObjectUid
            };

            return textFormattingTemplateIdentifier;
        }

        Guid GetFormattingTemplateUidForRtfDocument(ObjectContext objectContext, FormattingTemplateIdentifier formattingTemplateId)
        {
            // The finder's uid is returned as is, so an empty result from the finder comes back as
            // Guid.Empty.
            Guid uid = personNotificationTemplateFinder.FetchRtfTemplateUid(objectContext, formattingTemplateId.FormattingTemplateUid);
            if (uid != Guid.Empty) return uid;

            return Guid.Empty;
        }

        Guid GetFormattingTemplateUidForTextDocument(ObjectContext objectContext, FormattingTemplateIdentifier formattingTemplateId)
        {
            // The plain-text lookup is keyed by the same source template uid as the RTF lookup.
            Guid uid = personNotificationTemplateFinder.FetchPlainTextTemplateUid(objectContext, formattingTemplateId.FormattingTemplateUid);
            if (uid != Guid.Empty) return uid;

            return Guid.Empty;
        }
    }
}
