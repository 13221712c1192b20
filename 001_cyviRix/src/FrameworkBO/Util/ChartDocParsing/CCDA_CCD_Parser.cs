/*
 * Pulls narrative text for CCDA charts from a section's text/table. The row is chosen by the ID
 * that the entry references, not by position, and the column is chosen by its name. Each row is
 * searched for an element carrying that ID. The ID-only lookup instead returns the text of the
 * first matching element anywhere in the document.
 */
using System.Linq;
using System.Xml;
using cyviRix.Framework.Xml;

using System.Diagnostics;

namespace FrameworkBO.Util.ChartDocParsing
{
	public class CCDA_CCD_Parser : ChartDocumentParserBase
	{
		public CCDA_CCD_Parser(XmlDocument fieldMapping, XmlDocument chartDocument)
			: base(fieldMapping, chartDocument)
		{
			Trace.WriteLine("*** Creating CCDA CCD document parser object");
		}

		protected override string NarrativeLookup(XmlNode sectionXml,
			int childNodeIndex,
			string narrativeColumnName,
			string narrativeIdTag)
		{
			XmlNode tableNode = sectionXml.SelectSingleNode("df:text/df:table", MyNamespaceManager);
			if (tableNode == null)
			{
				return "";
			}

			int colNum = GetNarrativeColumnNumber(tableNode, narrativeColumnName);
			if (colNum < 0)
			{
				return "";
			}

			string narrative_text = GetNarrativeTableText(tableNode, narrativeIdTag, colNum);

			return narrative_text;
		}

		protected override string NarrativeLookupById(XmlNode sectionXml,
			string narrativeIdTag)
		{
			if (string.IsNullOrEmpty(narrativeIdTag))
			{
				return "";
			}

			string xpath = string.Format("//*[@ID=substring-after('{0}','#')]", narrativeIdTag);

			XmlNode textNode = sectionXml.SelectSingleNode(xpath, MyNamespaceManager);
			if (textNode == null)
			{
				return "";
			}
			return textNode.InnerText;
		}

		protected string GetNarrativeTableText(XmlNode narrativeTable, string targetIdTag, int colTarget)
		{
			// trim off leading # symbol
			if (targetIdTag.StartsWith("#"))
			{
				// TrimStart removes every leading '#'. targetIdTag must not be null, because
				// StartsWith is called on it.
				targetIdTag = targetIdTag.TrimStart('#');
			}

			XmlNodeList rows = narrativeTable.SelectNodes("df:tbody/df:tr", MyNamespaceManager);
			if (rows.Count < 1)
			{
				rows = narrativeTable.SelectNodes("df:tbody/df:content/df:tr", MyNamespaceManager);
			}

			int rowIndex = 0;
			foreach (XmlNode rowNode in rows)
			{
				if (rowNode.NodeType == XmlNodeType.Element)
				{
					XmlDocument rowDoc = new XmlDocument();
					rowDoc.LoadXml(rowNode.OuterXml);
					string found_idtag = GetRowIdTag(rowDoc, targetIdTag);
					// The match ignores case. With an empty target, a row without the ID also
					// yields an empty tag, so an empty or '#'-only reference selects the first
					// row.
					if (string.Compare(found_idtag, targetIdTag, true) == 0)
					{
						return GetNarrativeTextFromColumn(rowNode, colTarget);
					}
					rowIndex++;
				}
			}
			return "";
		}

		/// <summary>
		/// Returns the ID attribute of the first element in the row whose ID equals the target, or
		/// an empty string when there is none.
		/// </summary>
		protected string GetRowIdTag(XmlNode narrativeRow, string targetIdTag)
		{
			string IdTag = "";

			string xpath = string.Format("//*[@ID='{0}']", targetIdTag);
			XmlNode taggedNode = narrativeRow.SelectSingleNode(xpath, MyNamespaceManager);
			if (taggedNode != null)
			{
				string thisId = XmlUtil.GetAttributeValue<string>((XmlElement)taggedNode, "ID", null);
				if (!string.IsNullOrEmpty(thisId))
				{
					IdTag = thisId;
				}
			}
			return IdTag;
		}
	}
}
