/*
 * Reads and saves the XML detail of a statement batch process, converting between the XML string
 * and StatementBatchProcessDocument. Saving serializes the document without namespaces and passes
 * the string to SaveDetailXmlAsXml. Reading deserializes it with FromXmlString.
 */
using System;

using Neo.Core;
using Neo.Core.Qualifiers;
using cyviRix.Framework.Xml;
using cyviRix.Prm.BusinessObject;

using cyviRix.FrameworkBO.Repositories.BatchProcesses;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Util.BatchProcessing.StatementBatch;

namespace cyviRix.FrameworkBO.Repositories.Statements
{
	public class BatchProcessDetailStatementsRepository : BatchProcessDetailRepository, IBatchProcessDetailStatementsRepository
	{
		public BatchProcessDetailStatementsRepository(global::FrameworkBO.MobileNeo.IDBContextProvider dbContextProvider) : base(dbContextProvider)
		{

		}

		#region IBatchProcessDetailStatementsRepository Members

		public StatementBatchProcessDocument DetailXmlFromXml(string xml)
		{
			return (ConvertXmlToDetailXml(xml));
		}

		public void SaveDetailXml(Guid batchProcessDetailUid, StatementBatchProcessDocument detailXml)
		{
			// A null document saves nothing, so any detail XML already stored stays as it is.
			if (detailXml == null)
			{
				return;
			}

			string xml = detailXml.ToXElementWithoutNamespaces().ToString();
			SaveDetailXmlAsXml(batchProcessDetailUid, xml);
		}

		#endregion


		#region XML Conversion

		public static StatementBatchProcessDocument ConvertXmlToDetailXml(string xml)
		{
			// Null or empty XML gives a new, empty document instead of null, so callers can use
			// the result without a null check.
			if (string.IsNullOrEmpty(xml))
			{
				return (new StatementBatchProcessDocument());
			}
			StatementBatchProcessDocument ret = xml.FromXmlString<StatementBatchProcessDocument>();
			return (ret);
		}

		#endregion
	}
}
