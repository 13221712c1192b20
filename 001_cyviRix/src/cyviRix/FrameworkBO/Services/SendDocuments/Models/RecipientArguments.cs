/*
 * Identifies a send recipient by Guid, display name and recipient type.
 */
using System;
using cyviRix.Prm.BusinessObject;
using RecipientTypes = cyviRix.Prm.BusinessObject.RecordDisclosureAuditBase.RecipientTypes;

namespace cyviRix.FrameworkBO.Services.SendDocuments.Models
{
    public class RecipientArguments
    {
        public Guid RecipientUid { get; set; }

        public string RecipientName { get; set; }

        public RecipientTypes RecipientType { get; set; }
    }
}
