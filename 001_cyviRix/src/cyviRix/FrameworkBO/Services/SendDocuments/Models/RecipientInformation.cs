/*
 * Contact details for one recipient, tied to the Guid given at construction. Its FaxNumber is what
 * the DPN action checks before counting fax as available.
 */
using System;

namespace cyviRix.FrameworkBO.Services.SendDocuments.Models
{
    public class RecipientInformation
    {
        public RecipientInformation(Guid recipientUid)
        {
            this.RecipientUid = recipientUid;
        }

        public string FullAddress { get; set; }

        public string Name { get; set; }

        public string FaxNumber { get; set; }

        public string Email { get; set; }

        public Guid RecipientUid { get; set; }

        public System.Type Type { get; set; }
    }
}
