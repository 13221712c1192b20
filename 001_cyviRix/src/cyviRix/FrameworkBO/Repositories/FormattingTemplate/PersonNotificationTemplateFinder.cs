/*
 * Looks up person notification formatting templates by building a text criteria string whose {n}
 * placeholders are filled from a positional parameter array, then taking the first match from
 * ListFormattingTemplateFactory.Find. The public methods first check their inputs with
 * ParameterCheck. Each then picks a criteria string and calls a FetchTemplate overload. Every
 * overload funnels into the object-array version. The Uid variants unwrap the found template to
 * its FormattingTemplateUid, or Guid.Empty when nothing matches.
 */
using System;
using Neo.Core;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Repositories.FormattingTemplate
{
    public class PersonNotificationTemplateFinder : IPersonNotificationTemplateFinder
    {
        /// <summary>
        /// A template matches when {0} equals either its own FormattingTemplateUid or its
        /// AuxiliaryLinkToPrimaryFormattingTemplateUid, so one call can return a linked template
        /// rather than the one asked for; the configured flag is not tested here.
        /// </summary>
        public ListFormattingTemplate FetchFetchPlainTextIncludingNonConfiguredTemplate(ObjectContext context, Guid templateUid)
        {
            if (!ParameterCheck(context, templateUid)) { return null; }

            string criteria = @"(FormattingTemplateUid = {0} OR AuxiliaryLinkToPrimaryFormattingTemplateUid = {0}) AND IsPersonNotification = 1 AND IsTextCompatible = 1";

            return FetchTemplate(context, criteria, templateUid);

        }

        /// <summary>
        /// Returns Guid.Empty both for invalid input and for no match, so callers cannot tell the
        /// two apart.
        /// </summary>
        public Guid FetchFetchPlainTextIncludingNonConfiguredTemplateUid(ObjectContext context, Guid templateUid)
        {
            ListFormattingTemplate template = FetchFetchPlainTextIncludingNonConfiguredTemplate(context, templateUid);

            return template?.FormattingTemplateUid ?? Guid.Empty;
        }

        /// <summary>
        /// Same criteria as the non-configured lookup plus IsPersonNotificationConfigured = 1, so
        /// any template found here would also satisfy that looser query.
        /// </summary>
        public ListFormattingTemplate FetchPlainTextTemplate(ObjectContext context, Guid templateUid)
        {
            if (!ParameterCheck(context, templateUid)) { return null; }

            string criteria = @"(FormattingTemplateUid = {0} OR AuxiliaryLinkToPrimaryFormattingTemplateUid = {0}) AND IsPersonNotification = 1 AND IsTextCompatible = 1 AND IsPersonNotificationConfigured = 1";

            return FetchTemplate(context, criteria, templateUid);
        }

        public Guid FetchPlainTextTemplateUid(ObjectContext context, Guid templateUid)
        {
            ListFormattingTemplate template = FetchPlainTextTemplate(context, templateUid);

            return template?.FormattingTemplateUid ?? Guid.Empty;
        }

        /// <summary>
        /// A two-step lookup: the first query supplies the auxiliary uid that the second query uses
        /// as its {1} value.
        /// </summary>
        public Guid FetchRtfTemplateUid(ObjectContext context, Guid templateUid)
        {
            if (!ParameterCheck(context, templateUid)) { return Guid.Empty; }

            string criteria = @"FormattingTemplateUid = {0} AND IsTextCompatible = 1 AND AuxiliaryLinkToPrimaryFormattingTemplateUid != {1}";
            // The four-argument overload is called with null, so the array is { templateUid, null
            // } and {1} receives null.
            ListFormattingTemplate templateFromWhichToLookForRtfHighlightingParent = FetchTemplate(context, criteria, templateUid, null);

            // {1} is the first result's auxiliary uid (null when the first query found nothing),
            // and {2} is the always-null third array slot.
            criteria = @"IsPersonNotification = 1 AND IsPersonNotificationConfigured = 1  AND ((FormattingTemplateUid = {0} AND IsTextCompatible = 0 AND AuxiliaryLinkToPrimaryFormattingTemplateUid = {2}) OR FormattingTemplateUid = {1})";
            ListFormattingTemplate template = FetchTemplate(context, criteria, templateUid, templateFromWhichToLookForRtfHighlightingParent?.AuxiliaryLinkToPrimaryFormattingTemplateUid, null);

            return template?.FormattingTemplateUid ?? Guid.Empty;
        }

        /// <summary>
        /// The fifth argument is not read; the array always ends with null so a {2} placeholder has
        /// a value.
        /// </summary>
        private static ListFormattingTemplate FetchTemplate(ObjectContext context, string whereClause, Guid templateUid, Guid? auxiliaryUid, object NULL)
        {
            object[] parameters = new object[] { templateUid, auxiliaryUid, null };
            return FetchTemplate(context, whereClause, parameters);
        }

        private static ListFormattingTemplate FetchTemplate(ObjectContext context, string whereClause, Guid templateUid, Guid? auxiliaryUid)
        {
            object[] parameters = new object[] { templateUid, auxiliaryUid };
            return FetchTemplate(context, whereClause, parameters);
        }

        private static ListFormattingTemplate FetchTemplate(ObjectContext context, string whereClause,Guid templateUid)
        {
            object[] parameters = new object[] { templateUid};
            return FetchTemplate(context, whereClause, parameters);
        }

        /// <summary>
        /// Only the first entry of Find's list is returned; the criteria carry no ordering, so with
        /// several matches the choice depends on Find.
        /// </summary>
        private static ListFormattingTemplate FetchTemplate(ObjectContext context, string whereClause, object[] parameters)
        {
            IEntityObjectList<ListFormattingTemplate> templateList = new ListFormattingTemplateFactory(context).Find(whereClause, parameters);

            if (templateList.Count > 0)
            { return templateList[0]; }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Empty uid or null context makes the public methods return early without querying.
        /// </summary>
        private bool ParameterCheck(ObjectContext context, Guid templateUid)
        {
            if (templateUid == Guid.Empty) { return false; }
            if (context == null) { return false; }

            return true;
        }
    }
}
