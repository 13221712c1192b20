using cyviRix.FrameworkBO.Services.Financials.Models;
using cyviRix.FrameworkBO.TransactionPortal;
using System;
using System.Collections.Generic;
using System.Xml;

namespace cyviRix.FrameworkBO.Services.Financials.Interfaces
{
    /// <summary>
    /// Contract for splitting one statement batch into separate batches, one for each submitter id.
    /// </summary>
    public interface IEmedixStatementPartitionService
    {
        XmlDocument Statements { get; set; }
        string SubmitterId { get; set; }

        /// <summary>
        /// Groups the statement elements under submitter ids that are found through each financial
        /// center uid.
        /// </summary>
        Dictionary<string, List<XmlElement>> CollectStatementsBySubmitterId(Dictionary<Guid, string> submitterIdLookUp, XmlNodeList AllStatements);

        /// <summary>
        /// Each batch comes back as UTF-8 bytes, keyed by submitter id.
        /// </summary>
        Dictionary<string, byte[]> CreateStatementBatchesPerSubmitterIdinUtf8Form(Dictionary<string, List<XmlElement>> collatedStatements,
                                                                            Guid statementBatchUid,
                                                                            string createdDateTime,
                                                                            string version);

        string FindSubmitterIdFromFcUid(Dictionary<Guid, string> lookup, Guid FinancialCenterUid);

        /// <summary>
        /// Takes Xml Document as an array of bytes and will partition each
        /// Statement in StatmentBatch by its owner FinancialCenter
        /// </summary>
        /// <param name="SourceXmlDocumentBytes">The statement batch Xml document as bytes</param>
        /// <param name="submitterIdLookUp">Keys are the Uid of the Partner Owner Financial Centers.</param>
        /// <returns>The statement batches as bytes, keyed by submitter id</returns>
        Dictionary<string, byte[]> Partition(byte[] SourceXmlDocumentBytes, Dictionary<Guid, string> submitterIdLookUp, out Guid? StatementBatchUid);
    }
}
