/*
 * Tracks one outbound message through sending. It records the message identity (category, name and
 * web API directory), an optional payload, a local rejection reason, the HTTP request and response
 * details, and up to two transacted identifiers. LocalRejectReason is changed only by
 * SetLocalRejected, which adds text and never clears it; IsAccepted and IsLocalReject are read
 * from that reason. ClearSendDetails resets the raw request and response fields. SendResult,
 * SendCount and any rejection are left as they are.
 */
using System;
using System.Collections.Generic;
using System.Net;
using cyviRix.Framework.Exceptions;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class PayloadContext
    {
        /// <summary>
        /// Get-only and created with each instance, so callers can rely on a non-null list. Entries
        /// are added through AddTransactedIdentifier.
        /// </summary>
        public List<TransactedIdentifier> TransactedIdentifiers { get; } = new List<TransactedIdentifier>();
        public PollingDetails PollingDetails { get; set; } = new PollingDetails();

        /// <summary>
        /// Copies the three identity values as given. If the metadata directory is null, it stays
        /// null, unlike the other constructor.
        /// </summary>
        public PayloadContext(IcProcessorDto processorMetaData)
        {
            WebApiDirectory = processorMetaData.WebApiDirectory;
            MessageCategory = processorMetaData.MessageCategory;
            MessageName = processorMetaData.MessageName;
        }
        public PayloadContext(string messageCategory, string messageName, string webApiDirectory = null)
        {
            // A missing directory becomes an empty string.
            WebApiDirectory = webApiDirectory ?? string.Empty;
            MessageCategory = messageCategory;
            MessageName = messageName;
        }

        /// <summary>
        /// Will be null for deletes
        /// </summary>
        public PayloadMessageBase Payload { get; set; }
        public bool DeleteIcTransacted { get; set; }
        public bool MarkIcTransactedDeleteSent { get; set; }

        #region Status determined by a set timing of events

        /// <summary>
        /// IsAccepted is always the opposite of IsLocalReject, since both test the same reason for
        /// null.
        /// </summary>
        public bool IsAccepted => LocalRejectReason == null;

        public bool IsLocalReject => LocalRejectReason != null;

        /// <summary>
        /// Can be non-null when:
        /// - Does not have contents and the post requires contents
        /// - Pre flight fails
        /// - Post flight fails
        /// - Something blows up with exceptions and error handling
        /// - No response is given regardless of the status
        /// </summary>
        public string LocalRejectReason { get; private set; }

        #endregion

        #region Status determined by looking at the api request and response

        public SendResponseResultType SendResult { get; set; } = SendResponseResultType.NotSent;
        public HttpStatusCode? StatusCode { get; set; } = null;
        public DateTime? SentDateTime { get; set; } = null;
        public DateTime? RepliedDateTime { get; set; } = null;
        public string RawSend { get; set; } = null;
        public string RawReturn { get; set; } = null;
        public int? CallsLeftPerMinute { get; set; } = null;


        #endregion

        /// <summary>
        /// The IC Message Log Uid if supplied
        /// </summary>
        public Guid IcMessageLogUid { get; set; } = Guid.Empty;

        /// <summary>
        /// The IC Transacted Uid if supplied
        /// </summary>
        public Guid IcTransactedUid { get; set; } = Guid.Empty;

        public int SendCount { get; set; } = 0;
        public DateTime? LastTransmittedDate { get; set; } = null;
        public Guid? MessageObjectId { get; set; } = null;
        public string WebApiDirectory { get; set; }
        public string MessageCategory { get; set; }
        public string MessageName { get; set; }

        public bool IsFailureInResponseData { get; set; }
        public string FailureInResponseDataMessage { get; set; }

        public string DiagnosticMessage { get; set; }

        /// <summary>
        /// A null or whitespace reason throws DeveloperException, so a rejection always has text.
        /// Later reasons are joined with one space: "No content." then "Pre flight failed." gives
        /// "No content. Pre flight failed."
        /// </summary>
        public void SetLocalRejected(string reason)
        {
            if (string.IsNullOrWhiteSpace(reason))
            {
                throw new DeveloperException("Can not reject an item if the reason is not supplied.");
            }

            if(LocalRejectReason == null)
            {
                LocalRejectReason = reason;
            }
            else
            {
                LocalRejectReason = $"{LocalRejectReason} {reason}";
            }
        }

        public void AddTransactedIdentifier(string transactingTypeId, string retransactSqlLogicalName, Guid retransactObjectId)
        {
            // The check runs before the add, so the first and second calls succeed and the third
            // throws with the list still at 2. Duplicate entries are not checked.
            if (TransactedIdentifiers.Count > 1)
            {
                throw new System.InvalidOperationException("TransactedIdentifiers limited to 2 or less entries.");
            }
            // transactingTypeId becomes ApiName, and retransactSqlLogicalName becomes TableName.
            TransactedIdentifiers.Add(new TransactedIdentifier { ApiName = transactingTypeId, TableName = retransactSqlLogicalName, Uid = retransactObjectId });
        }

        /// <summary>
        /// Clears status, timestamps, raw bodies and the rate-limit count. SendResult, SendCount,
        /// LastTransmittedDate and LocalRejectReason keep their values.
        /// </summary>
        public void ClearSendDetails()
        {
            StatusCode = null;
            SentDateTime = null;
            RepliedDateTime = null;
            RawSend = null;
            RawReturn = null;
            CallsLeftPerMinute = null;
        }
    }
}
