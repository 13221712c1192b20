/*
 * Reads Message entities through Neo fetch specifications built from Qualifier.Format strings.
 * Each fetch specification sets NoLock and spans for Message and Message.MessageSurvey, and is run
 * with LoadIfNotLoadedInContext and RefetchIfStale on the caller's ObjectContext. Queries that can
 * return several rows sort by a date, descending, so index 0 is the newest match. The
 * subtype-scoped queries also restrict results to the portal patient-input message type.
 */
using System;
using System.Linq;
using Neo.Core;
using cyviRix.Prm.BusinessObject;
using Neo.Extensions;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;

namespace FrameworkBO.Server.InteliChart.Messages
{
    public class IcMessageLookupService : IIcMessageLookupService
    {
        private readonly IInteliChartLogger _logger;

        public IcMessageLookupService(IInteliChartLogger logger)
        {
            this._logger = logger;
        }
        /// <summary>
        /// Not-completed means DateCompleted is null. An empty subtype throws ArgumentException
        /// rather than widening the search. PersonUid is not checked, so Guid.Empty is queried as
        /// given.
        /// </summary>
        public System.Collections.Generic.IList<cyviRix.Prm.BusinessObject.Message> GetNotCompletedMessagesForPatient(ObjectContext oc, Guid personUid, Guid messageSubTypeUid)
        {
            if (messageSubTypeUid == Guid.Empty)
            {
                throw new ArgumentException("GetNotCompletedMessagesForPatient messageSubTypeUid is required");
            }

            Qualifier qualifier = Qualifier.Format("PersonUid = {0} and MessageTypeUid = {1} and MessageSubTypeUid = {2} and DateCompleted = null", personUid, SystemGuid.PremiumPortalPatientInputMessageType, messageSubTypeUid);
            var fs = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(cyviRix.Prm.BusinessObject.Message))) { Qualifier = qualifier, NoLock = true };
            fs.SortOrderings = new PropertyComparer[] { new PropertyComparer("CreatedDateTime", SortDirection.Descending) };
            // Spans name the related paths Message and Message.MessageSurvey to be loaded along
            // with each row, so callers can reach the survey XML.
            fs.Spans = new string[] { "Message", "Message.MessageSurvey" };

            // ToList copies the cast results into a new list, so callers get an indexable IList in
            // the sorted order.
            return oc.GetObjects(fs, false, GetObjectsRules.LoadIfNotLoadedInContext | GetObjectsRules.RefetchIfStale).Cast<cyviRix.Prm.BusinessObject.Message>().ToList();
        }

        /// <summary>
        /// Filters only on person and DateCompleted, so it returns not-completed messages of every
        /// message type and subtype, not only portal patient-input ones.
        /// </summary>
        public System.Collections.Generic.IList<cyviRix.Prm.BusinessObject.Message> GetAllNotCompletedMessagesForPatient(ObjectContext oc, Guid personUid)
        {
            Qualifier qualifier = Qualifier.Format("PersonUid = {0} and DateCompleted = null", personUid);
            var fs = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(cyviRix.Prm.BusinessObject.Message))) { Qualifier = qualifier, NoLock = true };
            fs.SortOrderings = new PropertyComparer[] { new PropertyComparer("CreatedDateTime", SortDirection.Descending) };
            fs.Spans = new string[] { "Message", "Message.MessageSurvey" };

            return oc.GetObjects(fs, false, GetObjectsRules.LoadIfNotLoadedInContext | GetObjectsRules.RefetchIfStale).Cast<cyviRix.Prm.BusinessObject.Message>().ToList();
        }

        /// <summary>
        /// Same filter as GetNotCompletedMessagesForPatient but without the DateCompleted
        /// condition, so completed messages are included.
        /// </summary>
        public System.Collections.Generic.IList<cyviRix.Prm.BusinessObject.Message> GetAllMessagesForPatient(ObjectContext oc, Guid personUid, Guid messageSubTypeUid)
        {
            if (messageSubTypeUid == Guid.Empty)
            {
                throw new ArgumentException("GetAllMessagesForPatient messageSubTypeUid is required");
            }

            Qualifier qualifier = Qualifier.Format("PersonUid = {0} and MessageTypeUid = {1} and MessageSubTypeUid = {2}", personUid, SystemGuid.PremiumPortalPatientInputMessageType, messageSubTypeUid);
            var fs = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(cyviRix.Prm.BusinessObject.Message))) { Qualifier = qualifier, NoLock = true };
            fs.SortOrderings = new PropertyComparer[] { new PropertyComparer("CreatedDateTime", SortDirection.Descending) };
            fs.Spans = new string[] { "Message", "Message.MessageSurvey" };

            return oc.GetObjects(fs, false, GetObjectsRules.LoadIfNotLoadedInContext | GetObjectsRules.RefetchIfStale).Cast<cyviRix.Prm.BusinessObject.Message>().ToList();
        }

        /// <summary>
        /// Loads one message by MessageUid; the as-cast yields null if the fetched object is not a
        /// Message.
        /// </summary>
        public cyviRix.Prm.BusinessObject.Message GetMessage(ObjectContext objectContext, Guid messageId)
        {
            Qualifier qualifier = Qualifier.Format("MessageUid = {0}", messageId);
            var fetchSpecification = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(cyviRix.Prm.BusinessObject.Message))) { Qualifier = qualifier, NoLock = true };
            fetchSpecification.Spans = new string[] { "Message", "Message.MessageSurvey" };
            return objectContext.GetObject(fetchSpecification, GetObjectsRules.LoadIfNotLoadedInContext | GetObjectsRules.RefetchIfStale) as cyviRix.Prm.BusinessObject.Message;
        }

        /// <summary>
        /// Uses the context's key lookup instead of a fetch specification, so no spans, NoLock or
        /// refetch rules apply here. The null-conditional returns null if GetObject yields null.
        /// </summary>
        public string GetParentMessageExternalMessageId(ObjectContext objectContext, Guid messageId)
        {
            cyviRix.Prm.BusinessObject.Message message = objectContext.GetObject<cyviRix.Prm.BusinessObject.Message>(messageId);
            return message?.ExternalMessageId;
        }

        /// <summary>
        /// Returns null for a blank id. The subtype narrows the search only when it has a non-empty
        /// value, so null and Guid.Empty both search every subtype of the patient-input type.
        /// </summary>
        public cyviRix.Prm.BusinessObject.Message GetMessageByExternalMessageId(ObjectContext objectContext, string externalMessageId, Guid? messageSubTypeUid)
        {
            if (string.IsNullOrWhiteSpace(externalMessageId))
            {
                return null;
            }

            Qualifier qualifier;
            if (messageSubTypeUid != null && messageSubTypeUid.Value != Guid.Empty)
            {
                qualifier = Qualifier.Format("MessageTypeUid = {0} AND MessageSubTypeUid = {1} and ExternalMessageId = {2}", SystemGuid.PremiumPortalPatientInputMessageType, messageSubTypeUid.Value, externalMessageId);
            }
            else
            {
                qualifier = Qualifier.Format("MessageTypeUid = {0} and ExternalMessageId = {1}", SystemGuid.PremiumPortalPatientInputMessageType, externalMessageId);
            }

            var fetchSpecification = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(cyviRix.Prm.BusinessObject.Message))) { Qualifier = qualifier, NoLock = true };
            // Ordering by LastModifiedDate descending makes objects[0] the most recently modified
            // match.
            fetchSpecification.SortOrderings = new PropertyComparer[] { new PropertyComparer("LastModifiedDate", SortDirection.Descending) };
            fetchSpecification.Spans = new string[] { "Message", "Message.MessageSurvey" };
            IEntityObjectList objects = objectContext.GetObjects<cyviRix.Prm.BusinessObject.Message>(fetchSpecification);

            int count = objects.Count;
            if (count == 0)
            {
                return null;
            }

            // Duplicates are logged, not rejected. With three matches, the log shows count 3 and
            // the method still returns the one modified most recently.
            if (count > 1)
            {
                this._logger.Instance().ErrorFormat("GetMessageByExternalMessageId Expected count exceeed 1, Match Count {0} ExternalMessageId: {1} MessageSubTypeUid {2}", count, externalMessageId, messageSubTypeUid);
            }

            return objects[0] as cyviRix.Prm.BusinessObject.Message;
        }
    }
}
