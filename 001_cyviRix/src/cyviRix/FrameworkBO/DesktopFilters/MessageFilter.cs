using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Interfaces.FacilityPortal;
using cyviRix.FrameworkBO.Util;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;

namespace cyviRix.FrameworkBO.DesktopFilters
{
    /// <summary>
    /// Runs saved message filters (ListFilter rows) for a user, as VisitFilter does for visits: the messages
    /// assigned to the filter's users (the user when it names none), directly or through a user group, that
    /// its criteria choose. Facility portal messages are shown only to the users and user groups the
    /// facility portal routes them to. Dispose releases the context it reads through.
    /// </summary>
    public class MessageFilter : IDisposable
    {
        private readonly IFacilityPortalSettingsService _facilityPortalSettingsService;
        private readonly IAppServerDbContext _appServerDbContext;
        private ObjectContext _objectContext;

        public MessageFilter(IFacilityPortalSettingsService facilityPortalSettingsService, IAppServerDbContext appServerDbContext)
        {
            _facilityPortalSettingsService = facilityPortalSettingsService;
            _appServerDbContext = appServerDbContext;
        }

        /// <summary>
        /// Counts each filter's messages per urgency, for the first urgencyLimit active urgencies in display
        /// order: &lt;root&gt;&lt;filter FilterUid=".."&gt;&lt;row Name="count" .../&gt;&lt;/filter&gt;&lt;/root&gt;, each
        /// urgency name made an XML name. A filter the user may not view holds
        /// &lt;Exception exception="why"/&gt; instead of the row; a filter that does not exist holds nothing.
        /// </summary>
        public string GetMessageViewCounts(IEnumerable<Guid> filterUids, Guid userUid, int urgencyLimit)
        {
            _objectContext = _objectContext ?? _appServerDbContext.GetDefaultObjectContext("MessageFilter");
            IEntityObjectList<ListMessageUrgency> urgencyList = new ListMessageUrgencyFactory(_objectContext).Find("Inactive=0");
            urgencyList.Sort(nameof(ListMessageUrgency.DisplayOrder), SortDirection.Ascending);
            List<ListMessageUrgency> urgencies = urgencyList.Take(urgencyLimit).ToList();

            var root = new XElement("root");
            foreach (Guid filterUid in filterUids)
            {
                var filterElement = new XElement("filter", new XAttribute("FilterUid", filterUid));
                root.Add(filterElement);
                ListFilter listFilter = new ListFilterFactory(_objectContext).FindObject(filterUid);
                if (listFilter == null)
                {
                    continue;
                }

                var parser = new FilterXmlParser(listFilter.Criteria);
                string exception = GetViewException(parser, userUid);
                if (exception != null)
                {
                    filterElement.Add(new XElement("Exception", new XAttribute("exception", exception)));
                    continue;
                }

                List<Message> messages = GetMessages(parser, userUid);
                filterElement.Add(new XElement("row", urgencies.Select(u => new XAttribute(XmlConvert.EncodeName(u.Name),
                    messages.Count(m => m.MessageUrgencyUid == u.MessageUrgencyUid)))));
            }

            return root.ToString();
        }

        /// <summary>
        /// Why the user may not view the filter, or null: a filter of facility portal messages is only for
        /// the users and user groups the facility portal settings route them to.
        /// </summary>
        private string GetViewException(FilterXmlParser parser, Guid userUid)
        {
            if (!parser.GetFindGuids("findMessageType").Contains(SystemGuid.FacilityPortalMessageType))
            {
                return null;
            }

            var routedUids = new HashSet<Guid>(_facilityPortalSettingsService.GetUsersAndUserGroups(_objectContext).Select(u => u.Uid));
            return GetUserAndGroupUids(new[] { userUid }).Any(routedUids.Contains)
                ? null
                : "You do not have permission to view Facility Portal messages.";
        }

        private List<Message> GetMessages(FilterXmlParser parser, Guid userUid)
        {
            var dq = new DynamicQualifier();
            parser.GenerateFindQualifier(dq, "MessageTypeUid", "findMessageType");
            parser.GenerateFindQualifier(dq, "MessageSubTypeUid", "findMessageSubType");
            parser.GenerateFindQualifier(dq, "MessageUrgencyUid", "findMessageUrgency");
            parser.GenerateFindQualifier(dq, "PersonUid", "findPatient");
            parser.GenerateTimespanQualifier(dq, "timespanCreatedDate", "CreatedDate");
            parser.GenerateTimespanQualifier(dq, "timespanDateToBeCompleted", "DateToBeCompleted");
            // Open messages unless the criteria ask for completed ones or for all.
            if (parser.GetCheckbox("radioComplete"))
            {
                dq.AppendCondition("Complete", 1);
            }
            else if (!parser.GetCheckbox("radioAll"))
            {
                dq.AppendCondition("Complete", 0);
            }
            if (!parser.GetCheckbox("checkStrikeout"))
            {
                dq.AppendCondition("StrikeOut", 0);
            }

            Guid[] users = parser.GetFindGuids("findUser");
            Guid[] assignees = GetUserAndGroupUids(users.Length > 0 ? users : new[] { userUid }).ToArray();
            var assigned = new DynamicQualifier(DynamicQualifier.ConjunctorType.Or)
                .AppendInCondition("UserUid", assignees)
                .AppendInCondition("UserGroupUid", assignees);
            var assignedMessageUids = new HashSet<Guid>(new MessageUserFactory(_objectContext).Find(assigned.Qualifier).Select(mu => mu.MessageUid));
            return new MessageFactory(_objectContext).Find(dq.Qualifier).Where(m => assignedMessageUids.Contains(m.MessageUid)).ToList();
        }

        /// <summary>The users and the user groups they are members of.</summary>
        private HashSet<Guid> GetUserAndGroupUids(IEnumerable<Guid> userUids)
        {
            var uids = new HashSet<Guid>(userUids);
            foreach (Guid userUid in uids.ToList())
            {
                foreach (UserGroupMember member in new UserGroupMemberFactory(_objectContext).Find("MemberUserUid = {0}", userUid))
                {
                    uids.Add(member.UserGroupUid);
                }
            }

            return uids;
        }

        public void Dispose()
        {
            _objectContext?.Dispose();
            _objectContext = null;
        }
    }
}
