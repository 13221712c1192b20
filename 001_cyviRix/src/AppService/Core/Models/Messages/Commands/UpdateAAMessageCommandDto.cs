/*
 * Carries an update to one message, identified by Id. It covers approval, rejection and strikeout
 * state, status, assigned users, due date, notes and attachments, with linked orders, referrals
 * and provider relationships given as Guid sequences.
 */
using System;
using System.Collections.Generic;
using AppService.Core.Models.HomeDashboard.ProviderEAndM;

namespace AppService.Core.Models.Messages.Commands
{
    public class UpdateAAMessageCommandDto
    {
        public Guid ApproveProviderUid { get; set; }
        /// <summary>
        /// Approved and Rejected are two separate bools, and the message's Status is a third,
        /// separate MessageStatus value.
        /// </summary>
        public bool Approved { get; set; }
        public List<AppService.Core.Models.Lists.UserGroupUserDto> AssignedUsers { get; set; }
        public List<AttachmentInfoDto> AttachmentInfos { get; set; }
        public Guid AttachmentTypeUid { get; set; }
        public bool AutoComplete { get; set; }
        public EAndMBarChartDetailDto CCMDto { get; set; }
        public string DocumentName { get; set; }
        public DateTime? DueDate { get; set; }
        public Guid Id { get; set; }
        public Guid MessageSubTypeId { get; set; }
        public string Notes { get; set; }
        public IEnumerable<Guid> ObservationOrders { get; set; }
        public IEnumerable<Guid> PatientProviderRelationships { get; set; }
        public IEnumerable<Guid> PatientReferrals { get; set; }
        public string Reason { get; set; }
        public bool Rejected { get; set; }
        public MessageStatus Status { get; set; }
        public bool Strikeout { get; set; }
        /// <summary>
        /// A free-text reason that goes with the Strikeout flag.
        /// </summary>
        public string StrikeoutReason { get; set; }
        /// <summary>
        /// A string, unlike the Guid identifiers above.
        /// </summary>
        public string UrgencyId { get; set; }
    }
}
