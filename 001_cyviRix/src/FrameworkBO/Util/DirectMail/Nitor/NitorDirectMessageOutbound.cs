/*
 * Specializes DirectMessageOutboundBase with two hooks. One rejects an outgoing DirectMailMessage
 * that lacks what this sender needs, and the other fills in the outbound transmission record.
 */
using System.Linq;
using cyviRix.Framework.Exceptions;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Util.Surescripts;

namespace FrameworkBO.Util.DirectMail.Nitor
{
    public class NitorDirectMessageOutbound : DirectMessageOutboundBase
    {
        /// <summary>
        /// Checks run in this order: sender address, sender password, recipients. The first failure
        /// is traced and then thrown as DirectMessageException, so the later checks are skipped.
        /// </summary>
        protected override void ValidateMessage(DirectMailMessage dmm)
        {
            if (string.IsNullOrEmpty(dmm.FromEmail))
            {
                TraceDirectMessage.TraceError("SendOutbound (Nitor) Validation failed: From Direct address is required.");
                throw new DirectMessageException("SendOutbound (Nitor) Validation failed: From Direct address is required.");
            }
            if (string.IsNullOrEmpty(dmm.PasswordOfFromEmail))
            {
                TraceDirectMessage.TraceError("SendOutbound (Nitor) Validation failed: Password of from Direct Address is required.");
                throw new DirectMessageException("SendOutbound (Nitor) Validation failed: Password of from Direct Address is required.");
            }
            // A null list and an empty list are both rejected.
            if (dmm.Recipients == null || !dmm.Recipients.Any())
            {
                TraceDirectMessage.TraceError("SendOutbound (Nitor) Validation failed: To (Recipient) Direct Address is required.");
                throw new DirectMessageException("SendOutbound (Nitor) Validation failed: To (Recipient) Direct Address is required.");
            }
        }

        protected override void UpdateTransmissionOutboundForPartner(TransmissionOutbound tob)
        {
            // Stores a fixed label in the transmission record, not the message text.
            tob.RawMessage = "Direct Message";
        }
    }
}
