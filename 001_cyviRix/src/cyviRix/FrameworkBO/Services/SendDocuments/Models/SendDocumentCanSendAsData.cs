/*
 * Lists the sender Direct addresses the user may send as, and whether Direct messaging is
 * available. CanSendAs is marked JsonIgnore, so JSON output carries only the two flags.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Services.SendDocuments.Models
{
    public class SendDocumentCanSendAsData
    {
        public SendDocumentCanSendAsData()
        {
            this.CanSendAs = new List<ViewSenderDirectAddress>();
        }

        [JsonIgnore]
        public IList<ViewSenderDirectAddress> CanSendAs { get; set; }

        public bool IsInitialized { get; set; }

        public bool IsDirectMessageSendingAvailable { get; set; }
    }
}
