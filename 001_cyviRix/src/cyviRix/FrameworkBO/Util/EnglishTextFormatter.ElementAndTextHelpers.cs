/*
 * Writes XML elements through the shared `writer` field, taking input from three places: nodes of
 * an existing XML document, `Person` and `Address` objects, and RTF strings that are rendered to
 * plain text with a `RichTextBox`. Most helpers end in the `FormatElement` overloads, which write
 * nothing when they get no value and no attributes. Attribute lists are passed everywhere as flat
 * lists of alternating names and values. Output also depends on shared settings: `newlineInXml` is
 * the line separator, and `useEncoding`, `removeDeletedText` and `skipCollections` choose how RTF,
 * deleted text and collections come out. Every helper writes inside whatever element its caller
 * has open, and the attribute helpers must run before that element gets any content.
 */
using System;
using System.Text;
using System.Collections;
using System.Xml;
using System.Collections.Generic;
using Neo.Core;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework;
using cyviRix.Framework.Service;
using System.Windows.Forms;

namespace cyviRix.FrameworkBO.Util
{
    public partial class EnglishTextFormatter : SecuredSyncTask {

        /// <summary>
        /// Copies the inner text of the first node that matches `inputNode` (searched relative to
        /// `parent`) into a new element named `outputNode`. If there is no match, or the text is
        /// empty, nothing is written, because `FormatElement` skips empty values.
        /// </summary>
        private void FormatElementFromNode(XmlNode parent, string inputNode, string outputNode) {

            XmlNode child = parent.SelectSingleNode(inputNode);
            if (child != null) {
                FormatElement(outputNode, child.InnerText);
            }

        }

        /// <summary>
        /// Joins the inner text of every `Item` child into a single sentence-style value. For
        /// example, items "A" and "B" give "A. B. ", with a trailing separator after the last item.
        /// </summary>
        private void FormatElementFromNodeList(XmlNode parent, string inputNode, string outputNode) {

            StringBuilder builder = new StringBuilder();

            XmlNode child = parent.SelectSingleNode(inputNode);
            if (child == null) {
                return;
            }

            XmlNodeList items = child.SelectNodes("Item");

            foreach (XmlNode item in items) {
                builder.Append(item.InnerText);
                builder.Append(". ");
            }

            // The builder is non-empty whenever there is at least one `Item`, even if every item
            // is empty, because ". " is appended for each one. Only a missing or item-less node
            // writes nothing.
            if (builder.Length > 0) {
                FormatElement(outputNode, builder.ToString());
            }
        }

        /// <summary>
        /// Same walk as `FormatElementFromNodeList`, but each item is followed by `newlineInXml`,
        /// so the value reads as one item per line. A separator also follows the last item.
        /// </summary>
        private void FormatElementListFromNodeList(XmlNode parent, string inputNode, string outputNode) {

            StringBuilder builder = new StringBuilder();

            XmlNode child = parent.SelectSingleNode(inputNode);
            if (child == null) {
                return;
            }

            XmlNodeList items = child.SelectNodes("Item");

            foreach (XmlNode item in items) {
                builder.Append(item.InnerText);
                builder.Append(this.newlineInXml);
            }

            if (builder.Length > 0) {
                FormatElement(outputNode, builder.ToString());
            }
        }

        /// <summary>
        /// Copies an already formatted set of name elements from under `inPrefix` + "Names" to
        /// elements named with `outPrefix`. Children are looked up by their prefixed names inside
        /// the Names node. The suffixes match those `FormatName` writes, plus MiddleInitialName.
        /// Each missing child is simply skipped.
        /// </summary>
        private void FormatNamesNodes(XmlNode parentNode, String inPrefix, String outPrefix) {
            XmlNode namesNode = parentNode.SelectSingleNode(inPrefix + "Names");
            if (namesNode != null) {
                this.FormatElementFromNode(namesNode, inPrefix + "FirstName", outPrefix + "FirstName");
                this.FormatElementFromNode(namesNode, inPrefix + "LastName", outPrefix + "LastName");
                this.FormatElementFromNode(namesNode, inPrefix + "MiddleName", outPrefix + "MiddleName");
                this.FormatElementFromNode(namesNode, inPrefix + "MiddleInitialName", outPrefix + "MiddleInitialName");
                this.FormatElementFromNode(namesNode, inPrefix + "MiddleInitial", outPrefix + "MiddleInitial");
                this.FormatElementFromNode(namesNode, inPrefix + "Suffix", outPrefix + "Suffix");
                this.FormatElementFromNode(namesNode, inPrefix + "FullName", outPrefix + "FullName");
                this.FormatElementFromNode(namesNode, inPrefix + "LastCommaFirstName", outPrefix + "LastCommaFirstName");
                this.FormatElementFromNode(namesNode, inPrefix + "Title", outPrefix + "Title");
                this.FormatElementFromNode(namesNode, inPrefix + "AKAFirstName", outPrefix + "AKAFirstName");
                this.FormatElementFromNode(namesNode, inPrefix + "AKALastName", outPrefix + "AKALastName");
            }
        }

        /// <summary>
        /// Copies prefixed address elements found under `inPrefix` + "Addresses" to `outPrefix`
        /// names. The six suffixes match the elements `FormatAddress` produces, and missing ones
        /// are skipped.
        /// </summary>
        private void FormatAddressNodes(XmlNode parentNode, String inPrefix, String outPrefix) {
            XmlNode addressesNode = parentNode.SelectSingleNode(inPrefix + "Addresses");
            if (addressesNode != null) {
                this.FormatElementFromNode(addressesNode, inPrefix + "AddressLine1", outPrefix + "AddressLine1");
                this.FormatElementFromNode(addressesNode, inPrefix + "AddressLine2", outPrefix + "AddressLine2");
                this.FormatElementFromNode(addressesNode, inPrefix + "AddressCity", outPrefix + "AddressCity");
                this.FormatElementFromNode(addressesNode, inPrefix + "AddressState", outPrefix + "AddressState");
                this.FormatElementFromNode(addressesNode, inPrefix + "AddressZip", outPrefix + "AddressZip");
                this.FormatElementFromNode(addressesNode, inPrefix + "AddressFormatted", outPrefix + "AddressFormatted");
            }
        }

        /// <summary>
        /// Rewrites a comment node: its text goes to `outputNode`, and every attribute on the
        /// source node is carried over as an attribute of the new element. When the text holds ink
        /// data, the rendered text in front of the marker is added as an extra RtfText attribute.
        /// </summary>
        private void FormatCommentNode(XmlNode parent, string inputNode, string outputNode) {

            XmlNode child = parent.SelectSingleNode(inputNode);
            if (child != null) {
                List<string> attributes = new List<string>();

                XmlAttributeCollection attributeList = child.Attributes;
                // Each attribute adds its name and then its value, which is the pairing order the
                // list overload of `FormatElement` reads.
                foreach (XmlNode attribute in attributeList) {
                    attributes.Add(attribute.Name);
                    attributes.Add(attribute.InnerText);
                }

                //To add RTT text when available
                if (child.InnerText.Contains("InkStream:")) {
                    // The `RichTextBox` is used only to turn the RTF into plain text, and the
                    // using block disposes it as soon as that is done.
                    using (RichTextBox rtf = new RichTextBox()) {
                        rtf.Rtf = child.InnerText;
                        int placement = rtf.Text.IndexOf("InkStream:");
                        // IndexOf is searched in the rendered text, not the raw RTF; if the marker
                        // does not survive rendering, placement is -1 and no RtfText is added.
                        string textBeforeInk = placement >= 0 ? rtf.Text.Substring(0, placement) : "";
                        if (textBeforeInk.Length > 0) {
                            attributes.Add("RtfText");
                            attributes.Add(textBeforeInk);
                        }
                    }

                }

                // The element value is always the full raw inner text, RTF included. The RtfText
                // attribute only adds the rendered prefix next to it.
                FormatElement(outputNode, child.InnerText, attributes);
            }
        }

        /// <summary>
        /// Turns an allergy history collection into a wrapper element holding one row element per
        /// `CollectionItem`. Each row's Allergen, Reaction, RecordDateTime and Active attributes
        /// are copied in that order, whenever they are present.
        /// </summary>
        private void FormatAllergyHistories(XmlNode historyRoot, string collectionName, string rowName) {

            List<string> attributeList = new List<string>();

            // The wrapper is opened even when there are no items, so an empty collection still
            // writes an empty wrapper. It is closed by the `WriteEndElement` at the end, and the
            // two calls must stay paired.
            writer.WriteStartElement(collectionName);

            XmlAttribute attribute = historyRoot.Attributes["ChangeDate"];
            if (attribute != null) {
                writer.WriteAttributeString("ChangeDate", attribute.InnerText);
            }

            XmlNodeList items = historyRoot.SelectNodes("CollectionItem");
            foreach (XmlNode item in items) {

                // One list is reused for every row. Clearing it here stops the attributes of the
                // previous row from being written again.
                attributeList.Clear();
                attribute = item.Attributes["Allergen"];
                if (attribute != null) {
                    attributeList.Add("Allergen");
                    attributeList.Add(attribute.InnerText);
                }
                attribute = item.Attributes["Reaction"];
                if (attribute != null) {
                    attributeList.Add("Reaction");
                    attributeList.Add(attribute.InnerText);
                }
                attribute = item.Attributes["RecordDateTime"];
                if (attribute != null) {
                    attributeList.Add("RecordDateTime");
                    attributeList.Add(attribute.InnerText);
                }
                attribute = item.Attributes["Active"];
                if (attribute != null) {
                    attributeList.Add("Active");
                    attributeList.Add(attribute.InnerText);
                }
                // The value is empty, so a row is written only if at least one of the four
                // attributes was found. An item with none of them produces no element.
                FormatElement(rowName, "", attributeList);
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a question-and-answer history in two forms. The first is structured: one
        /// `outIndividual` element per `CollectionItem` under `inNodeName`/Collection, wrapped in
        /// `outCollection`. The second is text: the items under `inNodeName`/List, written both as
        /// a sentence and as a line list.
        /// </summary>
        private void FormatQandAHistory(XmlNode patientHistoryNode, string inNodeName, string outCollection, string outIndividual, string outTextField, string outListField) {
            List<string> attributeList = new List<string>();

            XmlNode historyRoot = patientHistoryNode.SelectSingleNode(inNodeName + "/Collection");

            if (historyRoot != null) {
                this.writer.WriteStartElement(outCollection);

                XmlAttribute attribute = historyRoot.Attributes["ChangeDate"];
                if (attribute != null) {
                    writer.WriteAttributeString("ChangeDate", attribute.InnerText);
                }

                XmlNodeList items = historyRoot.SelectNodes("CollectionItem");
                foreach (XmlNode item in items) {

                    attributeList.Clear();
                    attribute = item.Attributes["Question"];
                    if (attribute != null) {
                        attributeList.Add("Question");
                        attributeList.Add(attribute.InnerText);
                    }
                    attribute = item.Attributes["Answer"];
                    if (attribute != null) {
                        attributeList.Add("Answer");
                        attributeList.Add(attribute.InnerText);
                    }
                    attribute = item.Attributes["RecordDateTime"];
                    if (attribute != null) {
                        attributeList.Add("RecordDateTime");
                        attributeList.Add(attribute.InnerText);
                    }
                    attribute = item.Attributes["Notes"];
                    // The Notes name is added before its value is checked, and an empty value is
                    // used when the attribute is missing. So every CollectionItem here produces an
                    // element, always carrying a Notes attribute.
                    attributeList.Add("Notes");
                    if (attribute != null) {
                        attributeList.Add(attribute.InnerText);
                    } else {
                        attributeList.Add("");
                    }

                    FormatElement(outIndividual, "", attributeList);
                }

                this.writer.WriteEndElement();
            }

            // The same List node is read twice, giving a ". " separated value in `outTextField`
            // and a newline-separated value in `outListField`. Both calls write nothing if the
            // List node is absent.
            FormatElementFromNodeList(patientHistoryNode, inNodeName + "/List", outTextField);
            FormatElementListFromNodeList(patientHistoryNode, inNodeName + "/List", outListField);

        }

        /// <summary>
        /// Copies a table under `inNodeName`/Table as it stands. Header elements keep only their
        /// Name and Width attributes, and each Row keeps its Column texts in document order. The
        /// column count is not checked against the headers.
        /// </summary>
        private void FormatTableElementAsReceived(XmlNode currentNode, string inNodeName, string outNodeName, String outHyperlink) {

            XmlNode tableNode = currentNode.SelectSingleNode(inNodeName + "/Table");

            if (tableNode != null) {

                writer.WriteStartElement(outNodeName);
                // The value passed as `outHyperlink` is what ends up in the ChangeDate attribute
                // of the table element.
                writer.WriteAttributeString("ChangeDate", outHyperlink);

                XmlNodeList headers = tableNode.SelectNodes("Header");
                foreach (XmlNode item in headers) {
                    writer.WriteStartElement("Header");

                    XmlAttribute attribute = item.Attributes["Name"];
                    if (attribute != null) {
                        this.writer.WriteAttributeString("Name", attribute.InnerText);
                    }
                    attribute = item.Attributes["Width"];
                    if (attribute != null) {
                        this.writer.WriteAttributeString("Width", attribute.InnerText);
                    }

                    writer.WriteEndElement();
                }

                XmlNodeList rows = tableNode.SelectNodes("Row");
                foreach (XmlNode item in rows) {
                    writer.WriteStartElement("Row");
                    XmlNodeList columns = item.SelectNodes("Column");
                    foreach (XmlNode col in columns) {
                        writer.WriteElementString("Column", col.InnerText);
                    }
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }

        }

        /// <summary>
        /// Writes the name parts of `person` as elements prefixed with `typeName`, then builds two
        /// combined forms. For example, first Ann, middle Q, last Lee and suffix Jr give FullName
        /// "Ann Q Lee Jr", LastCommaFirstName "Lee, Ann Q Jr" and MiddleInitial "Q.". Null or empty
        /// parts are left out by `FormatElement`.
        /// </summary>
        private void FormatName(string typeName, Person person) {

            StringBuilder builder = new StringBuilder("");

            this.FormatElement(typeName + "FirstName", person.FirstName);
            this.FormatElement(typeName + "LastName", person.LastName);
            this.FormatElement(typeName + "MiddleName", person.MiddleName);
            if (person.MiddleName != null && person.MiddleName.Length > 0) {
                // Only the first character of the middle name is used, so a middle name of "Quinn"
                // gives "Q.".
                this.FormatElement(typeName + "MiddleInitial", person.MiddleName.Substring(0, 1) + ".");
            }
            this.FormatElement(typeName + "Suffix", person.Suffix);
            builder.Append(person.FirstName);
            if (person.MiddleName != null && person.MiddleName.Length > 0) {
                builder.Append(" " + person.MiddleName);
            }
            // The last name is always preceded by a space. With an empty first name the full name
            // therefore starts with a space, for example " Lee".
            builder.Append(" " + person.LastName);
            if (person.Suffix != null && person.Suffix.Length > 0) {
                builder.Append(" " + person.Suffix);
            }

            this.FormatElement(typeName + "FullName", builder.ToString());

            builder.Length = 0;
            // Null parts concatenate as empty strings, and `Trim` removes only the outer spaces.
            // With no middle name but suffix Jr, the result is "Lee, Ann  Jr", with two spaces
            // inside.
            builder.Append(person.LastName + ", " + person.FirstName + " " + person.MiddleName + " " + person.Suffix);
            this.FormatElement(typeName + "LastCommaFirstName", builder.ToString().Trim());

            // The title is trimmed before writing. A prefix that is only spaces trims to empty,
            // and `FormatElement` then skips it.
            if (person.Prefix != null) {
                this.FormatElement(typeName + "Title", person.Prefix.Trim());
            }

            this.FormatElement(typeName + "AKAFirstName", person.AkaFirstName);
            this.FormatElement(typeName + "AKALastName", person.AkaLastName);

        }

        private void FormatAddress(string name, Address address) {

            StringBuilder builder = new StringBuilder("");

            if (address.Address1 != null && address.Address1.Length > 0) {
                builder.Append(address.Address1 + newlineInXml);
                this.FormatElement(name + "AddressLine1", address.Address1);
            }

            if (address.Address2 != null && address.Address2.Length > 0) {
                builder.Append(address.Address2 + newlineInXml);
                this.FormatElement(name + "AddressLine2", address.Address2);
            }

            if (address.City != null && address.City.Length > 0) {
                builder.Append(address.City);
                this.FormatElement(name + "AddressCity", address.City);
            }

            // The ", " is added even when the city is empty, so an address with only a state
            // produces ", IL".
            if (address.State != null && address.State.Length > 0) {
                builder.Append(", " + address.State);
                this.FormatElement(name + "AddressState", address.State);
            }

            if (address.Zip != null && address.Zip.Length > 0) {
                builder.Append("  " + address.Zip);
                this.FormatElement(name + "AddressZip", address.Zip);
            }

            // A final `newlineInXml` ends the formatted address. AddressFormatted is written only
            // if at least one part was present.
            if (builder.Length > 0) {
                builder.Append(newlineInXml);
                this.FormatElement(name + "AddressFormatted", builder.ToString());
            }
        }

    
        /// <summary>
        /// Base writer for single elements: null or empty values produce no element at all. When
        /// `encoded` is set, an encoded="true" attribute is added before the text.
        /// </summary>
        private void FormatElement(string elementName, string elementValue, bool encoded) {
            if (elementValue == null || elementValue.Length == 0) {
                return;
            }

            this.writer.WriteStartElement(elementName);
            if (encoded) {
                this.writer.WriteAttributeString("encoded", "true");
            }
            this.writer.WriteString(elementValue);
            this.writer.WriteEndElement();
        }

        private void FormatElement(string elementName, string elementValue) {
            this.FormatElement(elementName, elementValue, false);
        }

        /// <summary>
        /// Writes an element whose attributes come from `attributes`, read as name, value, name,
        /// value. The element is skipped only when there are no attributes and also no value.
        /// </summary>
        private void FormatElement(string elementName, String elementValue, List<String> attributes) {
            if (attributes == null || attributes.Count == 0) {
                if (elementValue == null || elementValue.Length == 0) {
                    return;
                }
            }

            // Once any attribute is present, the element is written even with an empty value. This
            // is what lets the history rows above consist only of attributes.
            writer.WriteStartElement(elementName);

            bool even = true;
            string key = "";
            if (attributes != null) {
                // Entries at even positions are names and the following odd entries are their
                // values. A trailing name without a value is never written.
                foreach (string inString in attributes) {
                    if (even) {
                        even = false;
                        key = inString;
                    } else {
                        even = true;
                        writer.WriteAttributeString(key, inString);
                    }
                }
            }

            if (elementValue != null && elementValue.Length > 0) {
                writer.WriteString(elementValue);
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the elements as a collection: a wrapper named `collectionName` + "s" (for example
        /// "Item" becomes "Items") holding one `collectionName` element per string. Nothing is
        /// written when the list is empty or `skipCollections` is set.
        /// </summary>
        private void FormatElementCollection(string collectionName, ArrayList elements,
            List<bool> states, List<string> attributes, List<int> offsets) {

            if (elements.Count == 0 || this.skipCollections) {
                return;
            }

            this.writer.WriteStartElement(collectionName + "s");

            bool even = true;
            string key = "";
            if (attributes != null) {
                foreach (string inString in attributes) {
                    if (even) {
                        even = false;
                        key = inString;
                    } else {
                        even = true;
                        this.writer.WriteAttributeString(key, inString);
                    }
                }
            }

            int index = 0;
            // Each element is read as a string. `states` and `offsets`, when given, are indexed in
            // step with `elements`, so each needs at least as many entries as there are elements.
            foreach (String elementValue in elements) {
                this.writer.WriteStartElement(collectionName);

                if (states != null) {
                    this.writer.WriteAttributeString("Active", states[index].ToString());
                }
                if (offsets != null) {
                    this.writer.WriteAttributeString("Offset", offsets[index].ToString());
                }

                this.writer.WriteString(elementValue);
                this.writer.WriteEndElement();
                index++;
            }

            this.writer.WriteEndElement();
        }

        /// <summary>
        /// Uses `dateFormatNumbersTime` as the default format.
        /// </summary>
        private void FormatDateTimeAttributeString(string attributeName, DateTime timeValue) {
            this.FormatDateTimeAttributeString(attributeName, timeValue, this.dateFormatNumbersTime);
        }

        /// <summary>
        /// Converts the time to UTC and then adds one of two configured hour offsets, picked by
        /// whether `localTimeZone` counts the value as daylight saving time. For example, with a
        /// daylight offset of -4, 16:00 UTC is written as 12:00. As an attribute writer, this must
        /// be called before the current element gets content.
        /// </summary>
        private void FormatDateTimeAttributeString(string attributeName, DateTime timeValue, string dateFormat) {

            if (this.localTimeZone.IsDaylightSavingTime(timeValue)) {
                this.writer.WriteAttributeString(attributeName,
                    timeValue.ToUniversalTime().AddHours(this.daylightSavingsHoursOffset).ToString(dateFormat));
            } else {
                this.writer.WriteAttributeString(attributeName,
                    timeValue.ToUniversalTime().AddHours(this.normalHoursOffset).ToString(dateFormat));
            }
        }

        /// <summary>
        /// Return the input string with the first character uppercased
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private string Capitalize(string input) {

            // Strings shorter than two characters come back unchanged, so "a" is not uppercased.
            // Longer strings keep the case of everything after the first character, for example
            // "aspirin" becomes "Aspirin".
            if (input == null || input.Length < 2) {
                return input;
            }

            return input.Substring(0, 1).ToUpper() + input.Substring(1, input.Length - 1);
        }

        /// <summary>
        /// Return the input string with the first character lowercased
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private string Uncapitalize(string input) {

            // Same length rule as `Capitalize`, so a one-character string keeps its case. For
            // example, "Tablet" becomes "tablet".
            if (input == null || input.Length < 2) {
                return input;
            }

            return input.Substring(0, 1).ToLower() + input.Substring(1, input.Length - 1);
        }

        /// <summary>
        /// Return the input string wrapped in parentheses.
        /// If it's already been wrapped in parentheses, do not re-wrap it
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private string Parenthesize(string input, bool leadingSpace) {

            // Only a leading "(" is checked. "mg" becomes "(mg)", or " (mg)" with `leadingSpace`,
            // while "(mg)" is kept as it is.
            if (input == null || input.Length == 0) {
                return input;
            }

            StringBuilder returnValue = new StringBuilder();
            if (leadingSpace) {
                returnValue.Append(" ");
            }

            // Because only the first character is tested, "(a) b" is left unwrapped, while "a (b)"
            // is wrapped into "(a (b))". The leading space is added in both cases.
            if (input.StartsWith("(")) {
                returnValue.Append(input);
            } else {
                returnValue.Append("(");
                returnValue.Append(input);
                returnValue.Append(")");
            }

            return returnValue.ToString();
        }
        /// <summary>
        /// Splits on single spaces and reports whether the first word equals its own uppercase
        /// form. "ASA 81 mg" gives true and "Aspirin" gives false. A first word without letters,
        /// such as "81", also gives true, and so does an input starting with a space, since its
        /// first word is empty.
        /// </summary>
        private bool FirstWordAcronym(string input) {

            if (input.Length < 1) {
                return false;
            }

            char[] delimiters = { ' ' };
            string[] words = input.Split(delimiters);
            if (words.Length == 0) {
                return false;
            }
            string firstWord = words[0];

            return firstWord.ToUpper().Equals(firstWord);
        }

        /// <summary>
        /// Joins the strings with ", " and puts " and " before the last one. For example, a, b, c
        /// gives "a, b and c", a and b give "a and b", a single item is returned alone, and an
        /// empty list gives "".
        /// </summary>
        private string CommaSeparatedList(ArrayList stringSet) {

            StringBuilder list = new StringBuilder("");

            int andPosition = -1;
            if (stringSet.Count > 1) {
                andPosition = stringSet.Count - 1;
            }

            for (int i = 0; i < stringSet.Count; i++) {
                if (i > 0) {
                    if (i == andPosition) {
                        list.Append(" and ");
                    } else {
                        list.Append(", ");
                    }
                }

                list.Append((string)stringSet[i]);
            }

            return list.ToString();
        }

        /// <summary>
        /// Unlike `CommaSeparatedList`, a single item returns "". Two items are joined with ", "
        /// ("a, b"), and " and " is used only from three items on ("a, b and c").
        /// </summary>
        private string NamedCommaSeparatedList(ArrayList stringSet) {

            StringBuilder list = new StringBuilder("");

            if (stringSet.Count == 1) {
                return list.ToString();
            }

            int andPosition = -1;
            if (stringSet.Count > 2) {
                andPosition = stringSet.Count - 1;
            }

            for (int i = 0; i < stringSet.Count; i++) {

                if (i > 0) {
                    if (i == andPosition) {
                        list.Append(" and ");
                    } else {
                        list.Append(", ");
                    }
                }

                list.Append((string)stringSet[i]);
            }

            return list.ToString();
        }

        /// <summary>
        /// Joins with "; " and puts "; and, " before the last item. For example, x, y, z gives "x;
        /// y; and, z" and two items give "x; and, y".
        /// </summary>
        private string SemicolonSeparatedList(ArrayList stringSet) {

            StringBuilder list = new StringBuilder("");

            IEnumerator enumerator = stringSet.GetEnumerator();
            int index = 1;
            while (enumerator.MoveNext()) {
                string medicationName = (string)enumerator.Current;

                // Whether a separator is needed depends on the text built so far rather than the
                // index. So leading empty strings get no separator in front of the next item.
                if (list.Length > 0) {
                    if (index == stringSet.Count) {
                        list.Append("; and, ");
                    } else {
                        list.Append("; ");
                    }
                }
                list.Append(medicationName);

                index++;
            }

            return list.ToString();
        }

        /// <summary>
        /// Every value, the last one included, is followed by `newlineInXml`. An empty list gives
        /// "".
        /// </summary>
        private string NewLineSeparatedList(ArrayList stringSet) {

            StringBuilder list = new StringBuilder("");

            foreach (string value in stringSet) {
                list.Append(value + newlineInXml);
            }

            return list.ToString();
        }

        /// <summary>
        /// Null, empty and whitespace-only strings all count as empty. This test decides whether
        /// RTF is processed and whether strikethrough markers are added.
        /// </summary>
        private Boolean IsNotEmptyString(String s) {
            if (s == null) {
                return false;
            }
            if (s.Equals("")) {
                return false;
            }
            if (s.Trim().Equals("")) {
                return false;
            }
            return true;
        }

        private string FormatCCSentenceStart(string inPreposition) {
            return "";
        }

        /// <summary>
        /// Adds the text of the RichTextBox content to
        /// the XML with the given element name.
        /// </summary>
        /// <param name="input">The string which is a serialized RichTextBox from WPF</param>
        /// <param name="elementName">Name for the XML element in which this will be included</param>
        /// <param name="uid">Unique id for the RichTextBox, really not neccessary</param>
        private void FormatRtfString(String input, string elementName, string uid) {
            // Passes `Guid.Empty`, so no addendum is ever appended, and false, so the text is
            // never treated as deleted.
            FormatRtfString(input, elementName, uid, Guid.Empty, DateTime.MinValue, false);
        }
        /// <summary>
        /// Adds the text of the RichTextBox content to
        /// the XML with the given element name.  If the string is an addendum, it adds
        /// the addendum by person and time information.
        /// </summary>
        /// <param name="input">The string which is a serialized RichTextBox from WPF</param>
        /// <param name="elementName">Name for the XML element in which this will be included</param>
        /// <param name="uid">Unique id for the RichTextBox, really not neccessary</param>
        /// <param name="personUid">Unique id for the users account who made the entry</param>
        /// <param name="modified">Time the entry was made</param>
        /// <param name="isStrikethru">Whether the entry is marked as deleted</param>
        private void FormatRtfString(String input, string elementName, string uid, Guid personUid, DateTime modified, bool isStrikethru) {
            // Writes the readable text of a possibly-RTF entry to `elementName`. An addendum line
            // is appended when `personUid` is set, and deleted entries are wrapped or dropped
            // through `FormatWithDelete`. Blank input writes nothing. Ink content is handled
            // differently in the two modes chosen by `useEncoding`.
            string newInput = "";
            List<string> myList = new List<string>();
            if (IsNotEmptyString(input)) {
                RichTextBox rtBox = null;
                StringBuilder addendumText = new StringBuilder();
                // The addendum text is built before the branch. It is empty whenever `personUid`
                // is `Guid.Empty`.
                addendumText.Append(this.FormatAddendumStrangeness(personUid, modified));

                if (this.useEncoding) {
                    try {
                        if (input.StartsWith("{\\rtf1")) {
                            // The marker is searched in the raw RTF. In this mode an ink entry
                            // keeps the whole RTF, wrapped in rtfInkstream markers that are part
                            // of the string value and are not written as child elements.
                            if (input.IndexOf("InkStream:") != -1) {
                                newInput = "<rtfInkstream>" + input + "</rtfInkstream>";
                            } else {
                                rtBox = new RichTextBox();
                                rtBox.Rtf = input;
                                // Line feeds from the rendered text are replaced with the XML
                                // newline marker.
                                newInput = rtBox.Text.Replace("\n", newlineInXml);
                            }
                        } else {
                            newInput = input;
                        }
                    } catch (ArgumentException) {
                        newInput = input;
                    } finally {
                        // The control is disposed here in both cases: on success and after an
                        // exception.
                        if (rtBox != null) {
                            rtBox.Dispose();
                            rtBox = null;
                        }
                    }

                    // The addendum is appended only when the text is not blank. If
                    // `FormatWithDelete` then returns "", `FormatElement` writes nothing.
                    if (addendumText.Length > 0 && newInput.Trim().Length > 0) {
                        FormatElement(elementName, FormatWithDelete(newInput + addendumText.ToString(), isStrikethru));
                    } else {
                        FormatElement(elementName, FormatWithDelete(newInput, isStrikethru));
                    }
                } else {

                    // Without encoding, an ink entry keeps only the rendered text in front of the
                    // marker, and the element is tagged with a Uid attribute.
                    if (input.StartsWith("{\\rtf1")) {
                        String newText = "";

                        try {
                            rtBox = new RichTextBox();
                            rtBox.Rtf = input;
                            int placement = rtBox.Text.IndexOf("InkStream:");
                            // The test is `placement > 0`. A marker at position 0, or no marker at
                            // all, keeps the whole rendered text, with line feeds converted.
                            if (placement > 0) {
                                newText = rtBox.Text.Substring(0, placement);
                            } else {
                                newText = rtBox.Text.Replace("\n", newlineInXml);
                            }
                        } catch (ArgumentException) {
                        } finally {
                            if (rtBox != null) {
                                rtBox.Dispose();
                                rtBox = null;
                            }
                        }


                        // This decision uses the raw input, not the rendered text. Ink entries get
                        // an attribute named `elementName` + "Uid" with the `uid` value, and they
                        // skip the addendum and delete handling. Because of the attribute, the
                        // element is written even when `newText` is "".
                        if (input.IndexOf("InkStream:") != -1) {
                            myList.Clear();
                            myList.Add(elementName + "Uid");
                            myList.Add(uid);
                            FormatElement(elementName, newText, myList);
                        } else {
                            if (addendumText.Length > 0 && newText.Trim().Length > 0) {
                                FormatElement(elementName, FormatWithDelete(newText + addendumText.ToString(), isStrikethru));
                            } else {
                                FormatElement(elementName, FormatWithDelete(newText, isStrikethru));
                            }
                        }
                    } else {
                        // Non-RTF input is used as it is, with the same addendum and delete rules
                        // as the RTF path.
                        if (addendumText.Length > 0 && input.Trim().Length > 0) {
                            FormatElement(elementName, FormatWithDelete(input + addendumText.ToString(), isStrikethru));
                        } else {
                            FormatElement(elementName, FormatWithDelete(input, isStrikethru));
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Returns the readable text of an entry without writing anything. RTF is rendered, and cut
        /// before an ink marker found after position 0. Other text is returned as it is. Blank
        /// input, or RTF that throws `ArgumentException`, gives "".
        /// </summary>
        private string ExtractRtfString(String input) {
            RichTextBox rtBox = null;
            StringBuilder output = new StringBuilder("");

            if (IsNotEmptyString(input)) {
                if (input.StartsWith("{\\rtf1")) {
                    try {
                        rtBox = new RichTextBox();
                        rtBox.Rtf = input;
                        int placement = rtBox.Text.IndexOf("InkStream:");
                        if (placement > 0) {
                            output.Append(rtBox.Text.Substring(0, placement));
                        } else {
                            output.Append(rtBox.Text.Replace("\n", newlineInXml));
                        }
                    } catch (ArgumentException) {
                    } finally {
                        if (rtBox != null) {
                            rtBox.Dispose();
                            rtBox = null;
                        }
                    }
                } else {
                    output.Append(input);
                }
            }

            return output.ToString();
        }

        /// <summary>
        /// Formats a standardized "Addendum By ...." string
        /// </summary>
        /// <param name="who"></param>
        /// <param name="when"></param>
        /// <returns></returns>
        private string FormatAddendumStrangeness(Guid who, DateTime when) {
            // `Guid.Empty` means there is no author, and the empty result makes `FormatRtfString`
            // skip the addendum.
            if (who.Equals(Guid.Empty)) {
                return "";
            }

            StringBuilder addendumString = new StringBuilder();
            // The result looks like " (Addendum By '<full name>' <time>) ", with spaces at both
            // ends. The time is formatted with `dateFormatNumbersTime`.
            addendumString.Append(" (Addendum By '");

            // A new factory is created on each call, and the person is looked up in
            // `objectContext`.
            PersonFactory personFactory = new PersonFactory(this.objectContext);
            Person person = personFactory.FindObject(who);
            if (person == null) {
                // When the person is not yet in the object context, InitProvider is called and the
                // lookup retried; if it still returns null, no name is written.
                this.InitProvider(who);
                person = personFactory.FindObject(who); 
            }
            addendumString.Append(person != null ? person.FullName : "");

            addendumString.Append("' ");
            addendumString.Append(when.ToString(dateFormatNumbersTime));
            addendumString.Append(") ");

            return addendumString.ToString();
        }

        /// <summary>
        /// Removes an ink block from raw RTF. The block runs from the marker up to, but not
        /// including, the first "}" after the "{\pict\wmetafile8" group that follows the marker.
        /// Input without the marker is returned unchanged.
        /// </summary>
        private string RemoveInkstream(string input) {

            StringBuilder newInput = new StringBuilder(input);
            int placementInkstream = input.IndexOf("InkStream:");
            if (placementInkstream != -1) {

                int loopBack;
                // Walks back from the marker one character at a time, looking for the
                // two-character sequence "\v".
                for (loopBack = placementInkstream; loopBack > 0; loopBack--) {
                    if (input.Substring(loopBack, 2).Equals("\\v")) {
                        break;
                    }
                }

                // The block is removed only when the backward search stopped above position 0.
                // Otherwise the input is returned unchanged.
                if (loopBack != 0) {
                    int placementPicture = input.IndexOf("{\\pict\\wmetafile8", placementInkstream);
                    int endInkstream = input.IndexOf("}", placementPicture);
                    newInput.Remove(placementInkstream, endInkstream - placementInkstream);
                }
            }

            return newInput.ToString();
        }

        /// <summary>
        /// For a deleted entry, returns "" when `removeDeletedText` is set, so `FormatElement` then
        /// writes nothing. Otherwise the text is wrapped in strikethru markers. Blank or
        /// not-deleted text passes through unchanged.
        /// </summary>
        private string FormatWithDelete(string input, bool isDelete) {
            if (this.removeDeletedText && isDelete) {
                return "";
            } else {
                if (isDelete && this.IsNotEmptyString(input)) {
                    return "<strikethru>" + input + "</strikethru>";
                } else {
                    return input;
                }
            }
        }

        /// <summary>
        /// Surrounds the given string with the strikethru guidelines when it is deleted.
        /// Otherwise, or if the given string is empty, return it unchanged
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private string FormatWithDeleteAlways(string input, bool isDelete) {

            // Same as `FormatWithDelete`, except that `removeDeletedText` is ignored. Deleted text
            // is always kept and marked.
            if (isDelete && this.IsNotEmptyString(input)) {
                return "<strikethru>" + input + "</strikethru>";
            } else {
                return input;
            }
        }

        /// <summary>
        /// Surrounds the given string with the strikethru guidelines.
        /// If the given string is empty or not a string return an empty string
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private string FormatWithStrikethru(string input) {

            // Marks the text as struck through whether or not it is deleted. Blank input gives ""
            // rather than being returned as it is.
            if (this.IsNotEmptyString(input)) {
                return "<strikethru>" + input + "</strikethru>";
            } else {
                return "";
            }
        }

        /// <summary>
        /// Changes the builder in place rather than returning a string. It checks `Length` rather
        /// than whitespace, so a builder holding only spaces still gets wrapped.
        /// </summary>
        private void FormatWithDelete(StringBuilder input, bool isDelete) {
            if (this.removeDeletedText && isDelete) {
                input.Length = 0;
            } else {
                if (isDelete && input.Length > 0) {
                    input.Insert(0, "<strikethru>");
                    input.Append("</strikethru>");
                }
            }
        }

        /// <summary>
        /// Calls the four-argument overload with true as its third argument.
        /// </summary>
        private string FormatMedication(MedicationSIG medSIG, bool isDeleted, string notes) {
            return this.FormatMedication(medSIG, isDeleted, true, notes);
        }
    }
}
