/*
 * Turns dynamic procedure note XML into display text. Each public method loads the XML, takes the
 * Dpn/current element or else a root Dpn element, and hands it to GetDPNOneLevel with a list of
 * node-type GUIDs to keep or to drop. GetDPNOneLevel walks the tree recursively. Nodes without a
 * Level attribute act as containers, and their child texts are joined with "<newline/>" tags.
 * Level nodes become "Name (Notes): value, value and value" phrases built by CommaSeparatedList.
 * The output keeps the "<newline/>" and "<tab/>" tags for the caller to render.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Linq;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace FrameworkBO.Util
{
    public class DpnTextFormatter
    {
        public DpnTextFormatter()
        {
        }


        /// <summary>
        /// Keeps only Level nodes whose NodeType is in wantedDpnNodeTypes, with their subtrees; a
        /// null or empty list applies no filter. A deleted note gives an empty string when
        /// removeDeletedText is set. XML with neither Dpn/current nor a Dpn root also gives an
        /// empty string, and malformed XML makes LoadXml throw.
        /// </summary>
        public static string GetDynamicProcedureNotesInWantedList(string strXml, bool isDelete, bool useIndent, bool removeDeletedText, List<Guid> wantedDpnNodeTypes = null)
        {
            var result = new StringBuilder();

            var values = new ArrayList();

            if (isDelete && removeDeletedText)
            {
                return result.ToString();
            }

            var doc = new XmlDocument();
            doc.LoadXml(strXml);

            var current = doc.SelectSingleNode("Dpn/current");
            // Support two different dpn formats
            if (current == null)
            {
                // The XPath is relative to the document, so "Dpn" matches only a root element of
                // that name.
                current = doc.SelectSingleNode("Dpn");
            }

            if (current != null)
            {
                return GetDPNOneLevel(current, useIndent, wantedDpnNodeTypes, null);
            }

            return "";
        }

        /// <summary>
        /// The note's text without the unwanted node types, as the portal payloads ask for it: XML comments and smart-tag
        /// elements taken out of the note first when asked, and line breaks ("&lt;newline/&gt;" and CR/LF) dropped from the
        /// text when asked.
        /// </summary>
        public static string GetDynamicProcedureNotesNotInUnwantedList(string strXml, bool removeComments, bool removeSmartTag, bool removeCrLf, IEnumerable<Guid> unwantedDpnNodeTypes)
        {
            // Comments and smart-tag elements are removed from a parsed copy, which is then
            // serialised again, so the text pass never sees them; without either flag the XML goes
            // through unchanged.
            if (removeComments || removeSmartTag)
            {
                var doc = new XmlDocument();
                doc.LoadXml(strXml);
                // Matches are copied into a list before any removal, so nodes are not deleted
                // while the XPath result is still being enumerated. "smarttag" is matched as a
                // case-insensitive prefix of the element name.
                var unwanted = doc.SelectNodes("//node()").Cast<XmlNode>()
                    .Where(n => (removeComments && n.NodeType == XmlNodeType.Comment)
                        || (removeSmartTag && n.NodeType == XmlNodeType.Element && n.Name.StartsWith("smarttag", StringComparison.OrdinalIgnoreCase)))
                    .ToList();
                unwanted.ForEach(n => n.ParentNode.RemoveChild(n));
                strXml = doc.OuterXml;
            }

            // The argument's static type is List<Guid>, so this binds to the List overload below
            // and not to itself; isDelete, useIndent and removeDeletedText are all false.
            var text = GetDynamicProcedureNotesNotInUnwantedList(strXml, false, false, false, unwantedDpnNodeTypes?.ToList());
            // Newline tags become one space and raw CR/LF characters are deleted, e.g.
            // "A<newline/>B\r\n" turns into "A B".
            return removeCrLf ? text.Replace("<newline/>", " ").Replace("\r", "").Replace("\n", "") : text;
        }

        /// <summary>
        /// Works like the wanted-list method, but drops every Level node whose NodeType is in
        /// unwantedDpnNodeTypes, together with its subtree; a null or empty list drops nothing.
        /// </summary>
        public static string GetDynamicProcedureNotesNotInUnwantedList(string strXml, bool isDelete, bool useIndent, bool removeDeletedText, List<Guid> unwantedDpnNodeTypes = null)
        {
            var result = new StringBuilder();

            var values = new ArrayList();

            if (isDelete && removeDeletedText)
            {
                return result.ToString();
            }

            var doc = new XmlDocument();
            doc.LoadXml(strXml);

            var current = doc.SelectSingleNode("Dpn/current");
            // Support two different dpn formats
            if (current == null)
            {
                current = doc.SelectSingleNode("Dpn");
            }

            if (current != null)
            {
                return GetDPNOneLevel(current, useIndent, null, unwantedDpnNodeTypes);
            }

            return "";
        }


        public static string GetDynamicProcedureNote(string strXml, bool isDelete, bool useIndent, bool removeDeletedText, bool includePlanNodeTypes = false)
        {
            var result = new StringBuilder();

            var values = new ArrayList();

            if (isDelete && removeDeletedText)
            {
                return result.ToString();
            }

            var doc = new XmlDocument();
            doc.LoadXml(strXml);

            var current = doc.SelectSingleNode("Dpn/current");

            // Support two different dpn formats
            if (current == null)
            {
                current = doc.SelectSingleNode("Dpn");
            }

            if (current != null)
            {
                // Unless includePlanNodeTypes is set, the three SystemGuid plan node types are
                // passed as unwanted, so those sections and everything under them are left out.
                List<Guid> unwantedDpnNodeTypes = includePlanNodeTypes ? null : 
                    new List<Guid>{SystemGuid.DpnNodeTypePlanInternalNotesUid,
                    SystemGuid.DpnNodeTypePlanPatientInstructionsUid,
                    SystemGuid.DpnNodeTypePlanPlanNotesUid};

                return GetDPNOneLevel(current, useIndent, null, unwantedDpnNodeTypes);
            }

            return "";
        }

        /// <summary>
        /// Returns the text for one node and its descendants, or an empty string when the node is
        /// excluded or filtered out. Parents add only non-empty child results, so filtered branches
        /// leave no separators behind.
        /// </summary>
        private static string GetDPNOneLevel(XmlNode level, bool useIndent, List<Guid> wantedDpnNodeTypes, List<Guid> unwantedDpnNodeTypes)
        {
            var result = new StringBuilder();
            var values = new ArrayList();

            // The mere presence of ExcludeFromReport, whatever its value, hides this node and its
            // whole subtree.
            if (level.Attributes["ExcludeFromReport"] != null)
            {
                return result.ToString();
            }


            Guid currentNodeType = Guid.Empty;
            if (level.Attributes["NodeType"] != null)
            {
                var nt = level.Attributes["NodeType"].Value;
                // A missing or empty NodeType leaves Guid.Empty, which matches a filter list only
                // if that list holds Guid.Empty; a value that is not a GUID makes the constructor
                // throw FormatException.
                if (nt != null && nt.Length > 0)
                {
                    currentNodeType = new Guid(nt);
                }
            }

            // Ensure we are at the correct node level
            if (level.Attributes["Level"] == null)
            {
                // Get children
                foreach (XmlNode child in level.ChildNodes)
                {
                    var childResult = GetDPNOneLevel(child, useIndent, wantedDpnNodeTypes, unwantedDpnNodeTypes);

                    if (!string.IsNullOrEmpty(childResult))
                    {
                        if (useIndent)
                        {
                            // Only the start of each child's text gets the tab; lines inside a
                            // multi-line child result are not indented again.
                            values.Add("<tab/>" + childResult);
                        }
                        else
                        {
                            values.Add(childResult);
                        }
                    }
                }

                // Separator to ensure we are on a new line if needed
                if (values.Count > 0)
                {
                    // Every item is followed by "<newline/>", the last one included, e.g. children
                    // "A" and "B" give "A<newline/>B<newline/>".
                    result.Append(NewLineSeparatedList(values));
                }
            }
            else
            {
                // Check if we need to filter for a specific node type
                if (wantedDpnNodeTypes?.Count > 0)
                {
                    // Filters apply only to Level nodes, because containers are always walked. A
                    // Level node outside the wanted list is dropped with its children, even when a
                    // child's own type is in the list.
                    if (!wantedDpnNodeTypes.Contains(currentNodeType))
                    {
                        return "";
                    }
                }
                if (unwantedDpnNodeTypes?.Count > 0)
                {
                    if (unwantedDpnNodeTypes.Contains(currentNodeType))
                    {
                        return "";
                    }
                }


                // NaturalLanguage takes precedence over Name. If NaturalLanguage exists but is
                // blank, Name is not consulted and the label stays empty.
                var attr = level.Attributes["NaturalLanguage"];
                if (attr == null)
                {
                    attr = level.Attributes["Name"];
                }
                if (attr != null && !string.IsNullOrWhiteSpace(attr.Value))
                {
                    result.Append(attr.Value);
                }

                attr = level.Attributes["Notes"];
                if (attr != null && !string.IsNullOrWhiteSpace(attr.Value))
                {
                    result.Append(" (");
                    result.Append(attr.Value);
                    result.Append(")");
                }

                // The selected value is added before any child text, so it always comes first
                // after the colon.
                var attrValue = level.Attributes["SelectionDisplayValue"];
                if (attrValue != null && !string.IsNullOrWhiteSpace(attrValue.Value))
                {
                    values.Add(attrValue.Value);
                }

                // Get children
                foreach (XmlNode child in level.ChildNodes)
                {
                    // Only non-empty child results are added, as in the container branch.
                    var childResult = GetDPNOneLevel(child, useIndent, wantedDpnNodeTypes, unwantedDpnNodeTypes);
                    if (!string.IsNullOrEmpty(childResult))
                    {
                        values.Add(childResult);
                    }
                }

                // Example: Name="Pain", Notes="left", SelectionDisplayValue="Mild" and one child
                // "Sharp" give "Pain (left): Mild and Sharp"; with Conjunctor="or" the result is
                // "Pain (left): Mild or Sharp". With no values, only the label is returned,
                // without a colon.
                if (values.Count > 0)
                {
                    result.Append(": ");
                    if (level.Attributes["Conjunctor"] == null || string.IsNullOrEmpty(level.Attributes["Conjunctor"].Value))
                        result.Append(CommaSeparatedList(values));
                    else
                        result.Append(CommaSeparatedList(values, " " + level.Attributes["Conjunctor"].Value + " "));
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// Joins the given strings, each followed by a newline tag.
        /// </summary>
        /// <param name="stringSet"></param>
        /// <returns>Newline separated list of items in the stringSet</returns>
        protected static string NewLineSeparatedList(ArrayList stringSet)
        {
            var rv = new StringBuilder("");

            foreach (string val in stringSet)
            {
                rv.Append(val + "<newline/>");
            }

            return rv.ToString();
        }

        /// <summary>
        /// Takes the given list of strings and makes one string from the list
        /// of items separateed by commas with the conjunctor between the last
        /// two items.
        /// </summary>
        /// <param name="stringSet"></param>
        /// <param name="conjunctor"></param>
        /// <returns>Comma's separated list of items in the stringSet using the given conjunctor</returns>
        protected static string CommaSeparatedList(ArrayList stringSet, string conjunctor = " and ")
        {
            var rv = new StringBuilder("");

            // The value is Count - 1, the last index, so the conjunctor goes before the last item
            // and commas go between the others: ["a","b","c"] gives "a, b and c", ["a"] gives "a",
            // and an empty list gives "".
            int secondToLastIndex = -1;
            if (stringSet.Count > 1)
            {
                secondToLastIndex = stringSet.Count - 1;
            }

            for (int i = 0; i < stringSet.Count; i++)
            {
                if (i > 0)
                {
                    if (i == secondToLastIndex)
                    {
                        rv.Append(conjunctor);
                    }
                    else
                    {
                        rv.Append(", ");
                    }
                }
                rv.Append((string)stringSet[i]);
            }
            return rv.ToString();
        }
    }
}
