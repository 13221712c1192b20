/*
 * Pulls narrative text for USCDI charts from a section's text/table. The row is chosen by the ID
 * that the entry references, and the column by its name. Each row is checked for an element
 * carrying that ID. The ID-only lookup returns the text of the first element with that ID anywhere
 * in the document, and every miss returns an empty string.
 */
using cyviRix.Framework.Xml;
using System.Xml;
using System.Linq;

using System.Diagnostics;

namespace FrameworkBO.Util.ChartDocParsing
{
	public class USCDI_CCD_Parser : ChartDocumentParserBase
	{
		public USCDI_CCD_Parser(XmlDocument fieldMapping, XmlDocument chartDocument)
			: base(fieldMapping, chartDocument)
		{
			Trace.WriteLine("*** Creating USCDI CCD document parser object");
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
				// Every leading '#' is removed, so '#x' and 'x' select the same row. targetIdTag
				// must not be null, because StartsWith is called on it.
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
					// The comparison ignores case. An empty target also matches a row with no such
					// ID, which makes an empty or '#'-only tag return the first row.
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
		/// Yields the ID attribute of the first row element whose ID equals targetIdTag, or an
		/// empty string when none matches.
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
