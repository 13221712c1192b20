/*
 * Converts statement batch process documents to and from XML for batch process detail records.
 * Storing the XML text is left to the inherited SaveDetailXmlAsXml. Reading goes through the
 * static converter, and saving serializes the document without namespaces before passing the text
 * on.
 */
using System;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Util.BatchProcessing.StatementBatch;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.Repositories.BatchProcesses;

namespace FrameworkBO.Server.Repositories.Statements
{
    public class BatchProcessDetailStatementsRepository
    :   BatchProcessDetailRepository
    ,   IBatchProcessDetailStatementsRepository
    {
        public BatchProcessDetailStatementsRepository(
            IAppServerDbContext appServerDbContext)
        :   base(
                appServerDbContext)
        {
        }

        public StatementBatchProcessDocument DetailXmlFromXml(
            string xml)
        {
            return ConvertXmlToDetailXml(xml);
        }

        public void SaveDetailXml(
            Guid batchProcessDetailUid,
            StatementBatchProcessDocument detailXml)
        {
            // A null document returns before anything is written, so the stored XML is left as it
            // is rather than cleared.
            if (detailXml == null)
            {
                return;
            }

            string xml
            =   XElementObjectSerializer
                .ToXElementWithoutNamespaces(
                    detailXml)
                .ToString();

            SaveDetailXmlAsXml(
                batchProcessDetailUid,
                xml);
        }

        public static StatementBatchProcessDocument ConvertXmlToDetailXml(
            string xml)
        {
            // Null or empty input gives a new, empty document instead of null, so callers can use
            // the result without a null check.
            if (string.IsNullOrEmpty(xml))
            {
                return new StatementBatchProcessDocument();
            }

            return 
                XElementObjectSerializer
                .FromXmlString<
                    StatementBatchProcessDocument>(
                        xml);
        }
    }
}
