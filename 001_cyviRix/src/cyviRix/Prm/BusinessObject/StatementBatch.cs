/*
 * Builds one XML text of all statements for a batch. Each given detail is looked up in the context
 * and asked for its own statement document, and that document's root is copied under a single
 * Statements root marked with the batch uid.
 */
using System;
using Neo.Core;
using Neo.Framework;
using System.Collections.Generic;
using System.Xml;

namespace cyviRix.Prm.BusinessObject
{
    public class StatementBatch : EntityObject
    {
        public Guid StatementActionUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid StatementBatchUid { get { return GetValue<Guid>(); } set { SetValue(value); } }

        /// <summary>The statements of the batch's details given, under one Statements element.</summary>
        public string GenerateStatementXMLDoc(ObjectContext context, List<Guid> statementBatchDetailUids)
        {
            XmlDocument batchDocument = new XmlDocument();
            XmlElement root = batchDocument.CreateElement("Statements");
            root.SetAttribute("StatementBatchUid", StatementBatchUid.ToString());
            batchDocument.AppendChild(root);
            var factory = new StatementBatchDetailFactory(context);
            foreach (Guid detailUid in statementBatchDetailUids)
            {
                // A uid with no detail, or a detail that gives no document or an empty one, is
                // skipped without notice; OnDemands.None is passed for every detail.
                XmlDocument statement = factory.FindObject(detailUid)?.GenerateStatementXMLDoc(StatementBatchDetailBase.OnDemands.None);
                if (statement?.DocumentElement != null)
                    root.AppendChild(batchDocument.ImportNode(statement.DocumentElement, true));
            }
            return batchDocument.OuterXml;
        }
    }

    public class StatementBatchFactory : ObjectFactory<StatementBatch>
    {
        public StatementBatchFactory(ObjectContext context) : base(context) { }
    }
}
