/*
 * Returns the statement XML that the batch detail generates for the given on-demand mode as an
 * OuterXml string, or null when no document is generated.
 */
using System.Xml;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace FrameworkBO.BatchProcessHandlers.Statements
{
    public class StatementXmlCreator
    {
        public string CreateXml(ObjectContext objectContext, StatementBatchDetail statementBatchDetail, StatementBatchDetailBase.OnDemands onDemand)
        {
            XmlDocument xmlDocument = statementBatchDetail.GenerateStatementXMLDoc(onDemand);
            return xmlDocument != null ? xmlDocument.OuterXml : null;
        }
    }
}
