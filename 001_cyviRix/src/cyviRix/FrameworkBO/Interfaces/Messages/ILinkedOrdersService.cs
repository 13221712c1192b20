using System;
using System.Collections.Generic;
using cyviRix.FrameworkBO.Messages;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces.Messages
{
    /// <summary>
    /// Reads orders linked to an attachment group, picks their ids and builds their combined
    /// description.
    /// </summary>
    public interface ILinkedOrdersService
    {
        /// <summary>
        /// Retrieves a list of ViewLinkedIdsByRelAttachmentGroup records for the specified attachment group UID.
        /// </summary>
        /// <param name="objectContext">The NEO object context.</param>
        /// <param name="attachmentGroupUid">The attachment group unique identifier.</param>
        IList<ViewLinkedIdsByRelAttachmentGroup> GetLinkedOrders(ObjectContext objectContext, Guid attachmentGroupUid);

        /// <summary>
        /// Gets the UIDs from a list of ViewLinkedIdsByRelAttachmentGroup records, applying optional filtering and selection.
        /// </summary>
        /// <param name="orders">The list of ViewLinkedIdsByRelAttachmentGroup records.</param>
        /// <param name="uidSelector">A function to select the UID from each record.</param>
        /// <param name="additionalFilter">An optional filter to apply to each record before selecting the UID.</param>
        /// <returns>A list of selected UIDs.</returns>
        List<Guid> GetUids(
            IEnumerable<ViewLinkedIdsByRelAttachmentGroup> orders, 
            Func<ViewLinkedIdsByRelAttachmentGroup, Guid> uidSelector,
            Func<ViewLinkedIdsByRelAttachmentGroup, bool> additionalFilter = null);

        /// <summary>
        /// Builds a description string from a list of ViewLinkedIdsByRelAttachmentGroup records.
        /// </summary>
        /// <param name="linkedOrders">The list of linked orders.</param>
        /// <returns>A string containing the single item's description, or a tally of similar descriptions followed by all orders' descriptions delimited by ", "</returns>
        string BuildDescription(IList<ViewLinkedIdsByRelAttachmentGroup> linkedOrders);

        /// <summary>
        /// Builds a description string from a list of LinkToOrderDto records.
        /// </summary>
        /// <param name="linkToOrderDto">The LinkToOrderDto records.</param>
        /// <param name="firstObservationOrderDescription">Optional description to be added if the attachment group has observation results</param>
        /// <returns>A string containing the single item's description, or a tally of similar descriptions followed by all orders' descriptions delimited by ", "</returns>
        string BuildDescription(LinkToOrderDto linkToOrderDto, string firstObservationOrderDescription);
    }
}
