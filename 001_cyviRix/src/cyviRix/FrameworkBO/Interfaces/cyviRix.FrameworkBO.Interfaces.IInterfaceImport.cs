/*
 * Declares HL7 import operations: submitting a raw message for a partner, message type and event,
 * parsing it with errors returned through an out string, reading a field by path, and importing
 * attachment images.
 */
using cyviRix.Framework;
using cyviRix.Framework.Context;
using System.Collections.Generic;
using PRM = cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IInterfaceImport
    {
        string SubmitHL7Message(cyviRix.Framework.Context.DBContext dbContext, string partnerID, string messageType, string messageEvent, string rawmessage);
        string ParseMessage(cyviRix.Prm.BusinessObject.HL7Partner partner, cyviRix.Prm.BusinessObject.HL7PartnerMessage partnerMessage, string rawmessage, out string error);
        string ImportAttachments(cyviRix.Framework.Context.DBContext dbContext, byte[] image, string imageMetaData, string userSID);
        bool CheckPRMDatabaseUser(cyviRix.Framework.Context.DBContext dbContext, string userSID);
        string GetFieldValue(string hl7Message, string fieldPath);
        /// <summary>
        /// Splits a batch string into one string per message.
        /// </summary>
        List<string> BatchSeparator(string hl7Messages);
    }
}
