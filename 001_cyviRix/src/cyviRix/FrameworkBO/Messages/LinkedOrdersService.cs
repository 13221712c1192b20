using System;
using System.Collections.Generic;
using System.Linq;
using cyviRix.FrameworkBO.Interfaces.Messages;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;

namespace cyviRix.FrameworkBO.Messages
{
    /// <summary>
    /// Reads the orders, referrals and provider relationships linked to an attachment group (one
    /// ViewLinkedIdsByRelAttachmentGroup row per RelAttachmentGroup), picks their ids and describes them.
    /// </summary>
    public class LinkedOrdersService : ILinkedOrdersService
    {
        public IList<ViewLinkedIdsByRelAttachmentGroup> GetLinkedOrders(ObjectContext objectContext, Guid attachmentGroupUid)
        {
            var qualifier = new DynamicQualifier();
            qualifier.AppendCondition("AttachmentGroupUid", attachmentGroupUid);
            var fetchSpecification = new FetchSpecification<ViewLinkedIdsByRelAttachmentGroup>(objectContext) { Qualifier = qualifier.Qualifer };
            return fetchSpecification.GetObjects(false).ToList();
        }

        /// <summary>
        /// Rows that link nothing of the selected kind (an empty Uid) give no Uid; each Uid is listed once.
        /// </summary>
        public List<Guid> GetUids(
            IEnumerable<ViewLinkedIdsByRelAttachmentGroup> orders,
            Func<ViewLinkedIdsByRelAttachmentGroup, Guid> uidSelector,
            Func<ViewLinkedIdsByRelAttachmentGroup, bool> additionalFilter = null)
        {
            return orders
                .Where(order => additionalFilter == null || additionalFilter(order))
                .Select(uidSelector)
                .Where(uid => uid != Guid.Empty)
                .Distinct()
                .ToList();
        }

        public string BuildDescription(IList<ViewLinkedIdsByRelAttachmentGroup> linkedOrders)
        {
            return BuildDescription((linkedOrders ?? new List<ViewLinkedIdsByRelAttachmentGroup>()).Select(order => order.Description));
        }

        public string BuildDescription(LinkToOrderDto linkToOrderDto, string firstObservationOrderDescription)
        {
            var descriptions = new List<string>();
            if (!string.IsNullOrEmpty(firstObservationOrderDescription))
            {
                descriptions.Add(firstObservationOrderDescription);
            }

            descriptions.AddRange(linkToOrderDto?.OrderDescriptions ?? new List<string>());
            return BuildDescription(descriptions);
        }

        /// <summary>
        /// One description is returned as it is; several give a tally of the equal ones ("2 x CBC, 1 x Lipid panel")
        /// followed by every description, delimited by ", ".
        /// </summary>
        private static string BuildDescription(IEnumerable<string> descriptions)
        {
            var list = descriptions.Where(description => !string.IsNullOrEmpty(description)).ToList();
            if (list.Count <= 1)
            {
                return list.FirstOrDefault() ?? string.Empty;
            }

            var tally = list.GroupBy(description => description).Select(group => group.Count() + " x " + group.Key);
            return string.Join(", ", tally) + ": " + string.Join(", ", list);
        }
    }
}
