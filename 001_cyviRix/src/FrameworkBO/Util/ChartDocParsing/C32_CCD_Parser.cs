/*
 * Pulls narrative text for CCD charts from a section's text/table, choosing the cell by zero-based
 * row position and by a column number found from the column's name. The ID lookup instead matches
 * an element whose ID equals the reference after its '#'. Every miss returns an empty string
 * rather than null.
 */
using System.Xml;

using System.Diagnostics;

namespace FrameworkBO.Util.ChartDocParsing
{
	public class C32_CCD_Parser : ChartDocumentParserBase
	{
		public C32_CCD_Parser(XmlDocument fieldMapping, XmlDocument chartDocument) :
			base(fieldMapping, chartDocument)
		{
			Trace.WriteLine("*** Creating C32 CCD chart document parser object");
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

			// A negative column number means the named column was not found, so no cell can be
			// chosen.
			int colNum = GetNarrativeColumnNumber(tableNode, narrativeColumnName);
			if (colNum < 0)
			{
				return "";
			}

			string narrative_text = GetNarrativeTableText(tableNode, childNodeIndex, colNum);

			return narrative_text;
		}

		protected override string NarrativeLookupById(XmlNode sectionXml,
			string narrativeIdTag)
		{
			if (string.IsNullOrEmpty(narrativeIdTag))
			{
				return "";
			}

			// substring-after keeps what follows the first '#', so '#abc' matches ID 'abc', and a
			// tag without '#' gives an empty ID to compare against. The leading // searches the
			// whole document that holds sectionXml, not only this section.
			string xpath = string.Format("//*[@ID=substring-after('{0}','#')]", narrativeIdTag);

			XmlNode textNode = sectionXml.SelectSingleNode(xpath, MyNamespaceManager);
			if (textNode == null)
			{
				return "";
			}
			return textNode.InnerText;
		}

		protected string GetNarrativeTableText(XmlNode narrativeTable, int rowTarget, int colTarget)
		{
			XmlNodeList rows = narrativeTable.SelectNodes("df:tbody/df:tr", MyNamespaceManager);
			if (rows.Count < 1)
			{
				// Rows may be wrapped in a content element under tbody. That path is tried only
				// when no direct tbody/tr rows exist.
				rows = narrativeTable.SelectNodes("df:tbody/df:content/df:tr", MyNamespaceManager);
			}

			int rowIndex = 0;
			foreach (XmlNode rowNode in rows)
			{
				if (rowNode.NodeType == XmlNodeType.Element)
				{
					// rowTarget counts element rows from zero. For example, rowTarget 2 returns
					// text from the third row.
					if (rowIndex == rowTarget)
					{
						return GetNarrativeTextFromColumn(rowNode, colTarget);
					}
					rowIndex++;
				}
			}
			return "";
		}
	}
}
