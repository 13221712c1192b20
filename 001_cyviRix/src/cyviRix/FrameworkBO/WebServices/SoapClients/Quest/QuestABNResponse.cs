/*
 * Serializable result of a Quest ABN call: a success flag, response or error text, a call stack,
 * and the GUIDs of order documents.
 */
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.WebServices.SoapClients.Quest
{
    [Serializable]
    public class QuestABNResponse
    {
        public bool IsSuccessfulCall { get; set; }

        public string ResponseMessage { get; set; }

        public string ErrorMessage { get; set; }

        public List<Guid> OrderDocumentsGuids { get; set; }

        public string CallStack { get; set; }
    }
}
