namespace cyviRix.Framework.X12_270_271
{
    using System;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Xml;

    /// <summary>
    /// summary 'X12_Parser_V10'.
    /// </summary>
    public abstract class X12_Parser_V10 : IX12_Parser
    {
        // We use these 4 bytes to convert control char into
        // string so that they can be used with regular expressions
        private const string ASCIIToHex = "\\x{0:x2}";

        // index of the ISA segment data elements
        private const int _dataElementSeperatorIdx = 3;

        // the range of elements we'll expect in the ISA data element
        private const int _maxISADataElement = 16;

        // each we find the data element seperator, we count it, so when we
        // find the first data element, sub data element seperator is located
        private const int _subelementSeparatorIdx = 104;
        private string _sX12Message;
        private char _cDataElementSeparator;
        private char _cSubelementSeparator;
        private char _cSegmentTerminator;
        private char _repetitionSeparator;
        private int _iCurrentPositionInMessage;
        private XmlDocument _oXmlInboundRequest;
        private cyviRix.FrameworkBO.Util.formatting _oFormat;

        // ISA12 
        private string _interchangeControlVersionNumber;

        // ISA13 
        private string _interchangeControlNumber;

        // ISA14
        private string _acknowledgmentRequested;

        /// <summary>
        /// summary 'X12_Parser_V10'.
        /// </summary>
        public X12_Parser_V10()
        {
            // This is the empty state before Initialize. The document stays null until a message
            // is supplied.
            this._sX12Message = string.Empty;
            this._oXmlInboundRequest = null;
            this._oFormat = null;
            this._iCurrentPositionInMessage = 0;

            this._interchangeControlVersionNumber = string.Empty;
            this._interchangeControlNumber = string.Empty;
            this._acknowledgmentRequested = string.Empty;
        }

        /// <summary>
        /// summary 'X12_Parser_V10'.
        /// </summary>
        /// <param name="x12InboundMessage">The X12 inbound message.</param>
        public X12_Parser_V10(string x12InboundMessage)
            : this()
        {
            // Initialize throws on a message that does not start with "ISA" or has a malformed
            // header.
            this.Initialize(x12InboundMessage);
        }

        /// <summary>
        /// Gets the message as XML.
        /// </summary>
        /// <returns></returns>
        public XmlDocument getMessageAsXML()
        {
            if (this._oXmlInboundRequest != null && !this._oXmlInboundRequest.DocumentElement.HasChildNodes)
            {
                this.parseMessageToXml();
            }

            return this._oXmlInboundRequest;
        }

        /// <summary>
        /// Gets the message as XML.
        /// </summary>
        /// <param name="removedSEG">if set to <c>true</c> [removed SEG].</param>
        /// <param name="messageDocument">The message document.</param>
        public void getMessageAsXML(bool removedSEG, out XmlDocument messageDocument)
        {
            // Parsing runs only when no segments have been parsed yet.
            if (this._oXmlInboundRequest == null || !this._oXmlInboundRequest.DocumentElement.HasChildNodes)
            {
                this.parseMessageToXml();
            }

            // The work is done on a copy, so the parser's own document keeps its SEG nodes for
            // later XPath calls.
            messageDocument = new XmlDocument();
            messageDocument.LoadXml(this._oXmlInboundRequest.OuterXml);
            var segNodes = messageDocument.SelectNodes("//SEG");

            foreach (XmlElement seg in segNodes)
            {
                seg.ParentNode.RemoveChild(seg);
            }
        }

        /// <summary>
        /// Gets the element.
        /// </summary>
        /// <param name="sXPath">The s X path.</param>
        /// <returns></returns>
        public XmlElement getElement(string sXPath)
        {
            // The cast throws if the XPath selects a node that is not an element.
            return (XmlElement)this._oXmlInboundRequest.SelectSingleNode(sXPath);
        }

        /// <summary>
        /// Gets the elements.
        /// </summary>
        /// <param name="sXPath">The s X path.</param>
        /// <returns></returns>
        public XmlNodeList getElements(string sXPath)
        {
            return this._oXmlInboundRequest.SelectNodes(sXPath);
        }

        /// <summary>
        /// Gets the element count.
        /// </summary>
        /// <param name="sXPath">The s X path.</param>
        /// <returns></returns>
        public int getElementCount(string sXPath)
        {
            return this.getElements(sXPath).Count;
        }

        /// <summary>
        /// Gets the type of the message.
        /// </summary>
        /// <returns></returns>
        public string getMessageType()
        {
            // Interchange Control Version Number is based on X12 version 
            // acceptable values 4010/5010
            if (!string.IsNullOrEmpty(this._interchangeControlVersionNumber)
                && (this._interchangeControlVersionNumber.Equals("00401", StringComparison.OrdinalIgnoreCase)
                    || this._interchangeControlVersionNumber.Equals("00501", StringComparison.OrdinalIgnoreCase)))
            {
                return "X12";
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the request type.
        /// </summary>
        /// <returns></returns>
        public string getRequestType()
        {
            // determine message type as a 270 request or a 271 response
            XmlNode oXmlReqResNode = this._oXmlInboundRequest.SelectSingleNode("//TA1");
            string sRequestType = string.Empty;

            // for error messages 
            if (oXmlReqResNode != null)
            {
                sRequestType = oXmlReqResNode.Name;
            }
            else
            {
                /* GS Function Identifier Code:
                1G	Motor Vehicle Inquiry and Response
                1P	Property and Casualty Inquiry and Response
                1W	Worker's Compensation Inquiry and Response
                BE	Benefit Enrollment and Maintenance
                BN	Benefit Response
                FA	Acknowledgment
                HA	Eligibility, Coverage or Benefit Information (834 Transaction)
                HB	Eligibility, Coverage or Benefit Information
                HC	Manually accepted/not certified
                HE	Employment Status
                HI	Health Insurance Claim
                HN	Health Care Information Status Notification
                HP	Health Care Insurance Claim Payment/Advice
                HR	Health Care Insurance Claim Request For Additional Information
                HS	Eligibility/Benefit Inquiry
                IB	Interactive
                IN	Inpatient Request for Admission, Benefits, and/or Information
                IR	Insurance underwriting requirements (832 Transaction)
                LT	Loan Tracking
                PB	Property & Casualty Batch Transaction
                PC	Property & Casualty Claims Transaction
                PN	Property & Casualty Policy Transaction
                RA	Retail and Services
                RB	Retail Lockbox
                RC	Retail Claims
                RP	Payment Remittance Addendum
                RQ	Request Retail or Service
                RR	Request for Retail or Service
                RU	Remittance Advice Reversal
                TC	Training
                TX	Standards Testing
                X3	Administration Office/Member Notices/Correspondence
                X4	Pharmacy Pricing Catalog 
                */

                sRequestType = this.extractRequestNodeValue("GS-010-01").Trim();
            }

            return sRequestType;
        }

        /// <summary>
        /// Gets the source UID.
        /// </summary>
        /// <returns></returns>
        public string getSourceUID()
        {
            return this._interchangeControlNumber;
        }

        /// <summary>
        /// Gets the reference ID.
        /// </summary>
        /// <returns></returns>
        public string getReferenceID()
        {
            string sRefID = string.Empty;

            // refID only applicable to HB, use BHT02 as the reference ID
            if (this.getRequestType().ToUpper().Equals("HB"))
            {
                sRefID = this.extractRequestNodeValue("BHT-030-01").Trim();
            }

            return sRefID;
        }

        /// <summary>
        /// Gets a value indicating whether [acknowledgment requested].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [acknowledgment requested]; otherwise, <c>false</c>.
        /// </returns>
        public bool getAcknowledgmentRequested()
        {
            bool ackRequested = false;

            if (!string.IsNullOrEmpty(this._acknowledgmentRequested))
            {
                // Only "1" counts as requested. Any other value, or one never read, gives false.
                ackRequested = this._acknowledgmentRequested == "1" ? true : false;
            }

            return ackRequested;
        }

        /// <summary>
        /// Parses the message into the proper X12 XML Message format.
        /// </summary>
        /// <param name="sX12Message">The s X12 message.</param>
        public void parseMessageToXml(string sX12Message)
        {
            // Re-initializing replaces the separators and starts a fresh document before parsing.
            this.Initialize(sX12Message);
            this.parseMessageToXml();
        }

        /// <summary>
        /// Maps the multiple service.
        /// </summary>
        public void MapMultipleService()
        {
            if (this._oXmlInboundRequest == null)
            {
                return;
            }

            // Selects only top-level EB segments that carry more than one EB-030 (service type)
            // repetition.
            var ebEligibilityNodes = this._oXmlInboundRequest.SelectNodes("root/EB").OfType<XmlElement>().Where(s => 
            {
                bool result = false;
                if (s.SelectNodes("EB-030").Count > 1)
                {
                    result = true;
                }

                return result;
            });

            // Where returns a lazy sequence, so it is never null. Count re-runs the filter.
            if (ebEligibilityNodes == null || ebEligibilityNodes.Count() <= 0)
            {
                return;
            }

            foreach (XmlElement ebEligibility in ebEligibilityNodes)
            {
                // These are captured before removal. Both the clone loop and the re-insert of the
                // first code depend on this original list and count.
                int countEBLine = ebEligibility.SelectNodes("EB-030").Count;
                var ebSegments = ebEligibility.SelectNodes("EB-030").OfType<XmlElement>().ToList();
                XmlNode lastELine = ebSegments.LastOrDefault();

                // The node that follows the last EB-030 is the anchor. Each EB-030 is reinserted
                // before a node of that name, so the service type keeps its place among the other
                // elements.
                string eb030NextSiblingNodeName = lastELine.NextSibling.Name;

                // All EB-030 nodes are removed before cloning, so each clone starts with none and
                // receives exactly one.
                foreach (XmlElement element in ebSegments)
                {
                    // remove all  EB-030
                    ebEligibility.RemoveChild(element);
                }

                // clone EB segments
                for (int i = 1; i < countEBLine; i++)
                {
                    // The clone carries every non-EB-030 element of the original, so dates,
                    // amounts and so on are repeated per service type.
                    lastELine = ebEligibility.CloneNode(true);

                    var xmlEB030 = (XmlElement)lastELine.SelectSingleNode(eb030NextSiblingNodeName);
                    lastELine.InsertBefore(ebSegments.ElementAt(i).CloneNode(true), xmlEB030);
                    // Each clone is inserted directly after the original, so the clones end up in
                    // reverse order. For example, codes A, B and C give original(A), then C, then
                    // B.
                    this._oXmlInboundRequest.DocumentElement.InsertAfter(lastELine, ebEligibility);
                }

                // insert first EB030 node
                var xmlEBNextSibilingNode = (XmlElement)ebEligibility.SelectSingleNode(eb030NextSiblingNodeName);
                lastELine = ebSegments.FirstOrDefault();
                // The original segment gets back the first service type.
                ebEligibility.InsertBefore(ebSegments.FirstOrDefault().CloneNode(true), xmlEBNextSibilingNode);
            }
        }

        /// <summary>
        /// Gets the data element separator.
        /// </summary>
        public char DataElementSeparator
        {
            get
            {
                return this._cDataElementSeparator;
            }
        }

        /// <summary>
        /// Gets the subelement separator.
        /// </summary>
        public char SubelementSeparator
        {
            get
            {
                return this._cSubelementSeparator;
            }
        }

        /// <summary>
        /// Gets the segment terminator.
        /// </summary>
        public char SegmentTerminator
        {
            get
            {
                return this._cSegmentTerminator;
            }
        }

        /// <summary>
        /// Gets the repetition separator.
        /// </summary>
        public char RepetitionSeparator
        {
            get
            {
                return this._repetitionSeparator;
            }
        }

        /// <summary>
        /// Parses the message to XML.
        /// </summary>
        private void parseMessageToXml()
        {
            // create the segment regular expression based on configured delimiters
            string sSegmentRegEx = @"(?=)"
                                 + string.Format(X12_Parser_V10.ASCIIToHex, Convert.ToUInt32(this._cSegmentTerminator))
                                 + @"{1}(?<SegmentTag>(I[SE]A|G[SE]|BHT|TA1|S[TE]|AK[123459]|AAA|NM1|REF|PER|HL|TRN|N[34]|DMG|INS|DTP|E[BQ]|HSD|MSG|III|L[SE]|PRV))"
                                 + string.Format(X12_Parser_V10.ASCIIToHex, Convert.ToUInt32(this._cDataElementSeparator))
                                 + @"{1}";

            // A match starts on a segment terminator, followed by a known tag and a data element
            // separator. Because a terminator is required in front, a segment at the very start of
            // the message gives no match. An unlisted tag is not a segment boundary, so its text
            // stays inside the preceding segment.
            Regex segmentsRE = new Regex(sSegmentRegEx, RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace);

            // split the message into segments using the regualar expression defined above
            MatchCollection collSegments = segmentsRE.Matches(this._sX12Message);
            bool bEndOfMessage = false;
            foreach (Match _oCurrentSegment in collSegments)
            {
                // At the last match, NextMatch returns an unsuccessful match whose Index is 0.
                // getNextSegment reads that as "run to the end of the message".
                Match _oNextSegment = _oCurrentSegment.NextMatch();

                // process each segment into a node
                string sSegment = this.getNextSegment(_oCurrentSegment, _oNextSegment, ref bEndOfMessage);

                // IEA Message Trailer 
                if (bEndOfMessage)
                {
                    // After the end is flagged, the loop stops only when an IEA node is already
                    // present. Otherwise the final segment is still appended below.
                    XmlNode ieaNode = this._oXmlInboundRequest.SelectSingleNode("root/IEA");
                    if (ieaNode != null)
                    {
                        // IEA signals End of Message and stop building message
                        return;
                    }
                }

                this._oXmlInboundRequest.DocumentElement.AppendChild(this.buildNodeFromSegment(sSegment));
            }
        }

        /// <summary>
        /// Builds the node from segment.
        /// </summary>
        /// <param name="sSegment">The s segment.</param>
        /// <returns></returns>
        private XmlElement buildNodeFromSegment(string sSegment)
        {
            bool bEndOfSegment = false;

            // Initialize before calls.
            int iCurrentSegmentPosition = 0;
            // Element numbers step by 10, so the first element after the tag is 010, then 020, and
            // so on. For example, NM1-010 and NM1-020.
            int iDataElementNumber = 10;
            string sCurrentDataElement = string.Empty;

            // get Segment Type as the first Data Element
            string sSegmentType = this.getNextDataElement(sSegment, ref iCurrentSegmentPosition, ref bEndOfSegment);
            // The first data element is the segment tag itself, and it becomes the node name.
            XmlElement oXmlSegmentNode = this._oXmlInboundRequest.CreateElement(sSegmentType);

            while (!bEndOfSegment)
            {
                // get next Data element
                sCurrentDataElement = this.getNextDataElement(sSegment, ref iCurrentSegmentPosition, ref bEndOfSegment);

                // split the data elements into segments if they have repetitions
                bool bEndOfElementRepitition = false;
                int iCurrentDataElementPosition = 0;
                while (!bEndOfElementRepitition)
                {
                    // Each repetition or subelement piece becomes its own sibling node with the
                    // same element name. For example, two service codes give two EB-030 nodes.
                    string sRepElement = this.getNextRepDataElement(sCurrentDataElement, ref iCurrentDataElementPosition, ref bEndOfElementRepitition);
                    oXmlSegmentNode.AppendChild(this.buildNodeFromDataElement(oXmlSegmentNode, sSegmentType, sRepElement, iDataElementNumber));
                }

                // The number advances once per data element, not once per repetition. Repeated
                // pieces therefore share one number.
                iDataElementNumber += 10;
            }

            // The raw segment text is kept in a SEG child. The second getMessageAsXML overload
            // strips these from its copy.
            XmlElement oXmlSegmentRefNode = this._oXmlInboundRequest.CreateElement("SEG");
            oXmlSegmentRefNode.InnerText = sSegment;
            oXmlSegmentNode.AppendChild(oXmlSegmentRefNode);

            return oXmlSegmentNode;
        }

        /// <summary>
        /// Builds the node from data element.
        /// </summary>
        /// <param name="oXmlSegmentNode">The o XML segment node.</param>
        /// <param name="sSegmentType">Type of the s segment.</param>
        /// <param name="sDataElement">The s data element.</param>
        /// <param name="iDataElementNumber">The i data element number.</param>
        /// <returns></returns>
        private XmlElement buildNodeFromDataElement(XmlElement oXmlSegmentNode, string sSegmentType, string sDataElement, int iDataElementNumber)
        {
            // create the data element node based on segment type
            // and data element number, ei. SEGTYPE+"-"+Sequence Number e.g., NM1-010
            // Data Element Sequence Number in EDI is 3 digits or 10 digits,
            // but we would ensure 3 digits are always used.
            string sDataElementTagName = sSegmentType + "-" + this._oFormat.zeroPadString(Convert.ToString(iDataElementNumber, 10), 3);
            XmlElement oXmlDataElementNode = this._oXmlInboundRequest.CreateElement(sDataElementTagName);
            bool bEndOfDataElement = false;
            int iCurrentSubElementPosition = 0;
            string sCurrentSubDataElement = string.Empty;
            int iDataComponentNumber = 1;

            while (!bEndOfDataElement)
            {
                // get next Sub-data element
                sCurrentSubDataElement = this.getNextDataComponent(sDataElement, ref iCurrentSubElementPosition, ref bEndOfDataElement);
                oXmlDataElementNode.AppendChild(this.buildNodeFromDataComponent(oXmlDataElementNode, sDataElementTagName, sCurrentSubDataElement, iDataComponentNumber));
                ++iDataComponentNumber;
            }

            return oXmlDataElementNode;
        }

        /// <summary>
        /// Builds the node from data component.
        /// </summary>
        /// <param name="oXmlElementNode">The o XML element node.</param>
        /// <param name="sElementNodeName">Name of the s element node.</param>
        /// <param name="sDataComponent">The s data component.</param>
        /// <param name="iDataComponentNumber">The i data component number.</param>
        /// <returns></returns>
        private XmlElement buildNodeFromDataComponent(XmlElement oXmlElementNode, string sElementNodeName, string sDataComponent, int iDataComponentNumber)
        {
            // create the Data Component based on element node, ei. parent data element node,
            // and data component number relative to the data element
            string sNodeName = sElementNodeName + "-" + this._oFormat.zeroPadString(Convert.ToString(iDataComponentNumber, 10), 2);
            XmlElement oXmlDataElementNode = this._oXmlInboundRequest.CreateElement(sNodeName);
            oXmlDataElementNode.InnerText = sDataComponent;

            return oXmlDataElementNode;
        }

        /// <summary>
        /// Gets the next segment.
        /// </summary>
        /// <param name="bEndOfMessage">if set to <c>true</c> [b end of message].</param>
        /// <returns></returns>
        private string getNextSegment(ref bool bEndOfMessage)
        {
            // This overload walks the message by terminator position instead of by regular
            // expression matches. It advances _iCurrentPositionInMessage past each terminator.
            int iSegmentTerminatorPosition = this._sX12Message.IndexOf(this._cSegmentTerminator, this._iCurrentPositionInMessage);
            string sSegment = string.Empty;
            if (iSegmentTerminatorPosition == -1)
            {
                bEndOfMessage = true;
            }
            else
            {
                // test for end of message.
                if (this._sX12Message.Length == (iSegmentTerminatorPosition + 1))
                {
                    bEndOfMessage = true;
                }

                // retrieve segment
                sSegment = this._sX12Message.Substring(this._iCurrentPositionInMessage, (iSegmentTerminatorPosition - this._iCurrentPositionInMessage));
                this._iCurrentPositionInMessage = iSegmentTerminatorPosition + 1;
            }

            return sSegment;
        }

        /// <summary>
        /// Gets the next segment.
        /// </summary>
        /// <param name="segment">The segment.</param>
        /// <param name="nextSegment">The next segment.</param>
        /// <param name="bEndOfMessage">if set to <c>true</c> [b end of message].</param>
        /// <returns></returns>
        private string getNextSegment(Match segment, Match nextSegment, ref bool bEndOfMessage)
        {
            string sSegment = string.Empty;

            int segmentStartingIndex = 0;
            int nextSegmentStartingIndex = 0;

            if (segment != null && segment.Index > 0)
            {
                // The match index points at the terminator, so the segment text starts one
                // character later.
                segmentStartingIndex = (segment.Index + 1);
            }

            if (nextSegment != null && nextSegment.Index > 0)
            {
                // This is the length from the segment start to the next terminator. For example, a
                // terminator at 105 and the next at 140 give start 106 and length 34.
                nextSegmentStartingIndex = (nextSegment.Index - segmentStartingIndex);
            }

            // Both values are zero only for a match at index 0 with no successor. In that case an
            // empty segment is returned.
            if ((segmentStartingIndex + nextSegmentStartingIndex) > 0)
            {
                if (nextSegmentStartingIndex == 0)
                {
                    // The last segment runs to the end of the message, and the end of the message
                    // is flagged. Trim removes only whitespace, so any trailing terminator stays
                    // in the text.
                    nextSegmentStartingIndex = this._sX12Message.Length - segmentStartingIndex;
                    bEndOfMessage = true;
                }

                if (nextSegmentStartingIndex > 0)
                {
                    // retrieve segment
                    sSegment = this._sX12Message.Substring(segmentStartingIndex, nextSegmentStartingIndex).Trim();
                }

                // This records where the segment began. Only the position-based overload reads
                // this field.
                this._iCurrentPositionInMessage = segmentStartingIndex;
            }

            return sSegment;
        }

        /// <summary>
        /// Gets the next data element.
        /// </summary>
        /// <param name="sSegment">The s segment.</param>
        /// <param name="iStartPosition">The i start position.</param>
        /// <param name="bEndOfSegment">if set to <c>true</c> [b end of segment].</param>
        /// <returns></returns>
        private string getNextDataElement(string sSegment, ref int iStartPosition, ref bool bEndOfSegment)
        {
            string sDataElement = string.Empty;
            int iDataElementEndPosition = sSegment.IndexOf(this._cDataElementSeparator, iStartPosition);
            if (iDataElementEndPosition == -1)
            {
                // There is a exists a segment that does not contain a data element seperator
                iDataElementEndPosition = sSegment.IndexOf(this._cSegmentTerminator, iStartPosition);
                if (iDataElementEndPosition >= 0)
                {
                    bEndOfSegment = true;
                }
            }

            if (iDataElementEndPosition == -1)
            {
                // The rest of the segment is the last element. If the segment has no separator at
                // all, the tag is returned as the only element.
                sDataElement = sSegment.Substring(iStartPosition);
                bEndOfSegment = true;
            }
            else
            {
                // retrieve date element
                sDataElement = sSegment.Substring(iStartPosition, iDataElementEndPosition - iStartPosition);
                // Skip the separator so the next call starts on the next element. Two adjacent
                // separators yield an empty element.
                iStartPosition = iDataElementEndPosition + 1;
            }

            return sDataElement;
        }

        /// <summary>
        /// Gets the next rep data element.
        /// </summary>
        /// <param name="sDataElement">The s data element.</param>
        /// <param name="iCurrentDataElementPosition">The i current data element position.</param>
        /// <param name="bEndOfElementRepitition">if set to <c>true</c> [b end of element repitition].</param>
        /// <returns></returns>
        private string getNextRepDataElement(string sDataElement, ref int iCurrentDataElementPosition, ref bool bEndOfElementRepitition)
        {
            string elementRepitition = string.Empty;
            // Subelement separators are looked for first. The repetition separator is used only
            // when no subelement separator remains from this position.
            int endOfElementRep = sDataElement.IndexOf(this._cSubelementSeparator, iCurrentDataElementPosition);
            if (endOfElementRep == -1)
            {
                endOfElementRep = sDataElement.IndexOf(this._repetitionSeparator, iCurrentDataElementPosition);
            }

            if (endOfElementRep == -1)
            {
                // With no separator left, the remainder is the last piece. An element without
                // separators therefore yields exactly one piece.
                elementRepitition = sDataElement.Substring(iCurrentDataElementPosition);
                bEndOfElementRepitition = true;
            }
            else
            {
                // retrieve date element
                elementRepitition = sDataElement.Substring(iCurrentDataElementPosition, endOfElementRep - iCurrentDataElementPosition);

                // test for end of message.
                if (((endOfElementRep - iCurrentDataElementPosition) == 0 && (sDataElement[0] == this._cSubelementSeparator)) || (sDataElement[0] == this._repetitionSeparator))
                {
                    bEndOfElementRepitition = true;
                }

                // Skip the separator so the next piece begins after it.
                iCurrentDataElementPosition = endOfElementRep + 1;
            }

            return elementRepitition;
        }

        /// <summary>
        /// Gets the next data component.
        /// </summary>
        /// <param name="sDataElement">The s data element.</param>
        /// <param name="iStartPosition">The i start position.</param>
        /// <param name="bEndOfDataElement">if set to <c>true</c> [b end of data element].</param>
        /// <returns></returns>
        private string getNextDataComponent(string sDataElement, ref int iStartPosition, ref bool bEndOfDataElement)
        {
            string sDataComponent = string.Empty;
            int iDataComponentEndPosition = sDataElement.IndexOf(this._cDataElementSeparator, iStartPosition);
            if (iDataComponentEndPosition == -1)
            {
                // With no data element separator, the whole remaining text is one component.
                sDataComponent = sDataElement.Substring(iStartPosition);
                bEndOfDataElement = true;
            }
            else
            {
                // retrieve date element
                sDataComponent = sDataElement.Substring(iStartPosition, iDataComponentEndPosition - iStartPosition);
                iStartPosition = iDataComponentEndPosition + 1;
            }

            return sDataComponent;
        }

        /// <summary>
        /// Appends the C data node.
        /// </summary>
        /// <param name="oXmlDoc">The o XML doc.</param>
        /// <param name="oRootElement">The o root element.</param>
        /// <param name="sName">Name of the s.</param>
        /// <param name="sValue">The s value.</param>
        private void appendCDataNode(XmlDocument oXmlDoc, XmlElement oRootElement, string sName, string sValue)
        {
            XmlElement e = oXmlDoc.CreateElement(sName);
            oRootElement.AppendChild(e);
            XmlCDataSection x = oXmlDoc.CreateCDataSection(sValue);
            e.AppendChild(x);
        }

        /// <summary>
        /// Initializes the specified x12 inbound message.
        /// </summary>
        /// <param name="x12InboundMessage">The x12 inbound message.</param>
        protected void Initialize(string x12InboundMessage)
        {
            this._sX12Message = x12InboundMessage;

            // validate message
            if (!this._sX12Message.StartsWith("ISA"))
            {
                throw new ApplicationException("Invalid X12 message.");
            }

            // initialize variables
            this._iCurrentPositionInMessage = 0;

            // instantiate objects
            this._oFormat = new cyviRix.FrameworkBO.Util.formatting();
            this._oXmlInboundRequest = new XmlDocument();
            // Every segment node is appended under this single root. The XPath helpers all start
            // from "root/".
            this._oXmlInboundRequest.LoadXml("<root></root>");

            // The header has a fixed layout, so the character right after "ISA" (index 3) is taken
            // as the data element separator for the whole interchange.
            this._cDataElementSeparator = Convert.ToChar(this._sX12Message.Substring(X12_Parser_V10._dataElementSeperatorIdx, 1));
            // This is a placeholder until the loop reads ISA11. It is kept again for a version
            // 4010 header.
            this._repetitionSeparator = (char)31;

            // Position 4 is the first character of ISA01, just past the separator at index 3.
            int iCurrentDataElementPosition = 4;
            // Each pass finds the separator that ends header element iIndex, for ISA01 through
            // ISA15. After the last pass the position sits on the first character of ISA16.
            for (int iIndex = 1; iIndex < X12_Parser_V10._maxISADataElement; iIndex++)
            {
                int iDataElementEndPosition = this._sX12Message.IndexOf(this._cDataElementSeparator, iCurrentDataElementPosition);
                // An exception here means the header has fewer than 15 separated elements. Parsing
                // stops before the separators are trusted.
                if (iDataElementEndPosition <= 0)
                {
                    throw new ApplicationException("Unable to find sub-elememt/segment seperator.");
                }

                switch (iIndex)
                {
                    case 11:
                        {
                            // ISA11 gives the repetition separator. Only its first character is
                            // kept.
                            this._repetitionSeparator = Convert.ToChar(this._sX12Message.Substring(iCurrentDataElementPosition, 1));
                        }

                        break;
                    case 12:
                        {
                            // ISA12 is taken as 5 characters, for example "00501". getMessageType
                            // compares it to exactly this width.
                            this._interchangeControlVersionNumber = this._sX12Message.Substring(iCurrentDataElementPosition, 5);
                        }

                        break;
                    case 13:
                        {
                            // ISA13 is taken as 9 characters and is returned as the source UID.
                            this._interchangeControlNumber = this._sX12Message.Substring(iCurrentDataElementPosition, 9);
                        }

                        break;
                    case 14:
                        {
                            // ISA14 is one character. getAcknowledgmentRequested treats only "1"
                            // as a request.
                            this._acknowledgmentRequested = this._sX12Message.Substring(iCurrentDataElementPosition, 1);
                        }

                        break;
                    default:
                        {
                            break;
                        }
                }

                iCurrentDataElementPosition = iDataElementEndPosition + 1;
            }

            // In a version 4010 header ISA11 is the standards identifier, not a separator.
            if (this._interchangeControlVersionNumber == "00401")
            {
                this._repetitionSeparator = (char)31;
            }

            // A fixed-width header puts the start of ISA16 at 104. A header whose fields are
            // padded to other widths lands elsewhere and is rejected here, before any wrong
            // separators can be read.
            if (iCurrentDataElementPosition != X12_Parser_V10._subelementSeparatorIdx)
            {
                throw new ApplicationException("Unable to find sub-elememt/segment seperator.");
            }

            // ISA16 is a single character holding the subelement separator. The segment terminator
            // is the character right after it, at 105.
            this._cSubelementSeparator = Convert.ToChar(this._sX12Message.Substring(iCurrentDataElementPosition, 1));
            this._cSegmentTerminator = Convert.ToChar(this._sX12Message.Substring(iCurrentDataElementPosition + 1, 1));
        }

        /// <summary>
        /// Extracts the request node value.
        /// </summary>
        /// <param name="sNodeName">Name of the node.</param>
        /// <returns></returns>
        protected string extractRequestNodeValue(string sNodeName)
        {
            /*
                1. Example of node name is BHT-010-01, root/BHT/BHT-010/BHT-010-01
                2. sRootNode extract prefix BHT
                3. sParentNode extracts BHT-010
                4. sPath then builds the xml node path from root to parent 
                   and appends node name root/BHT/BHT-010/BHT-010-01
            */

            string sRootNode = sNodeName.Substring(0, sNodeName.IndexOf("-"));
            // The search starts at index 4, which skips the hyphen after a two- or three-letter
            // tag. For example, "BHT-030-01" gives "BHT-030" and "GS-010-01" gives "GS-010".
            string sParentNode = sNodeName.Substring(0, sNodeName.IndexOf("-", 4));
            string sPath = "root/" + sRootNode + "/" + sParentNode + "/" + sNodeName;
            string sNodeValue = string.Empty;
            // Only the first matching top-level segment is read. A missing node gives an empty
            // string rather than null.
            if (this._oXmlInboundRequest.SelectSingleNode(sPath) != null)
            {
                sNodeValue = this._oXmlInboundRequest.SelectSingleNode(sPath).InnerText;
            }

            return sNodeValue;
        }

        /// <summary>
        /// Extracts the request node value.
        /// </summary>
        /// <param name="oXmlElement">The o XML element.</param>
        /// <param name="sNodeName">Name of the node.</param>
        /// <returns></returns>
        protected string extractRequestNodeValueFromElement(XmlElement oXmlElement, string sNodeName)
        {
            // The path is relative to the given segment element, with no "root/" prefix. The same
            // hyphen search applies as for top-level lookups.
            string sParentNode = sNodeName.Substring(0, sNodeName.IndexOf("-", 4));
            string sPath = sParentNode + "/" + sNodeName;
            string sNodeValue = string.Empty;
            if (oXmlElement.SelectSingleNode(sPath) != null)
            {
                sNodeValue = oXmlElement.SelectSingleNode(sPath).InnerText;
            }

            return sNodeValue;
        }

        /// <summary>
        /// Extracts the request node value from element based on index.
        /// </summary>
        /// <param name="oXmlElement">The o XML element.</param>
        /// <param name="sNodeName">Name of the node.</param>
        /// <param name="iNode">The i node.</param>
        /// <returns></returns>
        protected string extractRequestNthNodeValueFromElement(XmlElement oXmlElement, string sNodeName, int iNode)
        {
            string sParentNode = sNodeName.Substring(0, sNodeName.IndexOf("-", 4));
            string sPath = sParentNode + "/" + sNodeName;
            string sNodeValue = string.Empty;
            XmlNodeList elements = oXmlElement.SelectNodes(sPath);
            // An out-of-range index returns an empty string instead of throwing.
            if (iNode < elements.Count)
            {
                sNodeValue = elements[iNode].InnerText;
            }

            return sNodeValue;
        }

        /// <summary>
        /// Extracts the request node value.
        /// </summary>
        /// <param name="oXmlNode">The o XML node.</param>
        /// <param name="sNodeName">Name of the node.</param>
        /// <returns></returns>
        protected string extractRequestNodeValueFromElement(XmlNode oXmlNode, string sNodeName)
        {
            // The node must be an XmlElement, or the cast throws.
            return this.extractRequestNodeValueFromElement((XmlElement)oXmlNode, sNodeName);
        }

        /// <summary>
        /// Extracts the request node value from element based on index.
        /// </summary>
        /// <param name="sNodeName">Name of the node.</param>
        /// <param name="iNode">The i node.</param>
        /// <returns></returns>
        protected string extractRequestNthNodeValue(string sNodeName, int iNode)
        {
            /*
                1. Example of node name is BHT-010-01, root/BHT/BHT-010/BHT-010-01
                2. sRootNode extract prefix BHT
                3. sParentNode extracts BHT-010
                4. sPath then builds the xml node path from root to parent 
                   and appends node name root/BHT/BHT-010/BHT-010-01
            */

            string sRootNode = sNodeName.Substring(0, sNodeName.IndexOf("-"));
            string sParentNode = sNodeName.Substring(0, sNodeName.IndexOf("-", 4));
            string sPath = "root/" + sRootNode + "/" + sParentNode + "/" + sNodeName;
            string sNodeValue = string.Empty;
            // The XmlNodeList indexer returns null when iNode is out of range, so an empty string
            // is returned.
            if (this._oXmlInboundRequest.SelectNodes(sPath)[iNode] != null)
            {
                sNodeValue = this._oXmlInboundRequest.SelectNodes(sPath)[iNode].InnerText;
            }

            return sNodeValue;
        }

        /// <summary>
        /// Maps the REF identification code qualifier.
        /// </summary>
        /// <param name="sIdentificationCodeQualifier">The s identification code qualifier.</param>
        /// <param name="sIdentificationCodeQualifierName">Name of the s identification code qualifier.</param>
        /// <returns></returns>
        protected virtual bool MapREFIdentificationCodeQualifier(string sIdentificationCodeQualifier, ref string sIdentificationCodeQualifierName)
        {
            bool bResult = true;
            switch (sIdentificationCodeQualifier)
            {
                case "EO":
                    {
                        // ParticipantType 
                        sIdentificationCodeQualifierName = "ParticipantID";
                        break;
                    }

                case "OB":
                    {
                        // ParticipantType 
                        sIdentificationCodeQualifierName = "StateLicenseNumber";
                        break;
                    }

                case "1C":
                    {
                        // ParticipantType 
                        sIdentificationCodeQualifierName = "MedicareProviderNumber";
                        break;
                    }

                case "1D":
                    {
                        // ParticipantType 
                        sIdentificationCodeQualifierName = "MedicaidProviderNumber";
                        break;
                    }

                case "1J":
                    {
                        // ParticipantType 
                        sIdentificationCodeQualifierName = "FacilityID";
                        break;
                    }

                case "4A":
                    {
                        // ParticipantType 
                        sIdentificationCodeQualifierName = "PIN";
                        break;
                    }

                case "CT":
                    {
                        // ParticipantType 
                        sIdentificationCodeQualifierName = "ContractNumber";
                        break;
                    }

                case "EL":
                    {
                        // ParticipantType 
                        sIdentificationCodeQualifierName = "ElectronicDevicePinNumber";
                        break;
                    }

                case "HPI":
                    {
                        // ParticipantType 
                        sIdentificationCodeQualifierName = "HPI";
                        break;
                    }

                case "JD":
                    {
                        // ParticipantType 
                        sIdentificationCodeQualifierName = "UserIdentification";
                        break;
                    }

                case "N5":
                    {
                        // ParticipantType 
                        sIdentificationCodeQualifierName = "ProviderPlanNetworkID";
                        break;
                    }

                case "N7":
                    {
                        // ParticipantType 
                        sIdentificationCodeQualifierName = "FacilityNetworkID";
                        break;
                    }

                case "Q4":
                    {
                        // ParticipantType 
                        sIdentificationCodeQualifierName = "PriorID";
                        break;
                    }

                case "SY":
                    {
                        // ParticipantType 
                        sIdentificationCodeQualifierName = "SSN";
                        break;
                    }

                case "TJ":
                    {
                        // ParticipantType 
                        sIdentificationCodeQualifierName = "FederalTaxpayerID";
                        break;
                    }

                case "18":
                    {
                        // ParticipantType 
                        sIdentificationCodeQualifierName = "HealthPlanID";
                        break;
                    }

                case "HJ":
                case "1W":
                    {
                        // ParticipantType 
                        sIdentificationCodeQualifierName = "CardholderID";
                        break;
                    }

                case "49":
                    {
                        // ParticipantType 
                        sIdentificationCodeQualifierName = "PersonCode";
                        break;
                    }

                case "6P":
                    {
                        // ParticipantType 
                        sIdentificationCodeQualifierName = "GroupID";
                        break;
                    }

                case "FO":
                case "IF":
                    {
                        // ParticipantType 
                        sIdentificationCodeQualifierName = "FormularyID";
                        break;
                    }

                case "1L":
                case "CLI":
                    {
                        // ParticipantType 
                        sIdentificationCodeQualifierName = "CoverageID";
                        break;
                    }

                case "N6":
                    {
                        // ParticipantType 
                        sIdentificationCodeQualifierName = "BIN";
                        break;
                    }

                case "IG":
                    {
                        // ParticipantType 
                        sIdentificationCodeQualifierName = "CopayID";
                        break;
                    }

                case "A6":
                    {
                        // ParticipantType 
                        sIdentificationCodeQualifierName = "EmployeeID";
                        break;
                    }

                case "EJ":
                    {
                        // ParticipantType 
                        sIdentificationCodeQualifierName = "AccountNumber";
                        break;
                    }

                case "ALS":
                    {
                        // ParticipantType 
                        sIdentificationCodeQualifierName = "AlternativesID";
                        break;
                    }

                // An unknown qualifier returns false and sets "UnknownType", so callers can tell
                // an unmapped code apart.
                default:
                    {
                        // ParticipantType 
                        sIdentificationCodeQualifierName = "UnknownType";
                        return false;
                    }
            }

            return bResult;
        }

        /// <summary>
        /// Maps the N m1 identification code qualifier.
        /// </summary>
        /// <param name="sIdentificationCodeQualifier">The s identification code qualifier.</param>
        /// <param name="sIdentificationCodeQualifierName">Name of the s identification code qualifier.</param>
        /// <returns></returns>
        protected virtual bool MapNM1IdentificationCodeQualifier(string sIdentificationCodeQualifier, ref string sIdentificationCodeQualifierName)
        {
            bool bResult = true;
            switch (sIdentificationCodeQualifier)
            {
                case "24":
                    {
                        // NM1IdentificationCodeQualifier 
                        sIdentificationCodeQualifierName = "EmployerID";
                        break;
                    }

                case "34":
                    {
                        // NM1IdentificationCodeQualifier 
                        sIdentificationCodeQualifierName = "SSN";
                        break;
                    }

                case "46":
                    {
                        // NM1IdentificationCodeQualifier 
                        sIdentificationCodeQualifierName = "ETIN";
                        break;
                    }

                case "FI":
                    {
                        // NM1IdentificationCodeQualifier 
                        sIdentificationCodeQualifierName = "FederalTaxpayerID";
                        break;
                    }

                case "NI":
                    {
                        // NM1IdentificationCodeQualifier 
                        sIdentificationCodeQualifierName = "NAIC";
                        break;
                    }

                case "PI":
                    {
                        // NM1IdentificationCodeQualifier 
                        sIdentificationCodeQualifierName = "ParticipantID";
                        break;
                    }

                case "PP":
                    {
                        // NM1IdentificationCodeQualifier 
                        sIdentificationCodeQualifierName = "PharmacyProcessorNumber";
                        break;
                    }

                case "SV":
                    {
                        // NM1IdentificationCodeQualifier 
                        sIdentificationCodeQualifierName = "DEA";
                        break;
                    }

                case "XV":
                    {
                        // NM1IdentificationCodeQualifier 
                        sIdentificationCodeQualifierName = "PayerID";
                        break;
                    }

                case "XX":
                    {
                        // NM1IdentificationCodeQualifier 
                        sIdentificationCodeQualifierName = "HPI";
                        break;
                    }

                case "MI":
                case "ZZ":
                    {
                        // NM1IdentificationCodeQualifier 
                        sIdentificationCodeQualifierName = "SubcriberID";
                        break;
                    }

                case "PRP":
                    {
                        // NM1IdentificationCodeQualifier 
                        sIdentificationCodeQualifierName = "PrimaryPayer";
                        break;
                    }

                case "SEP":
                    {
                        // NM1IdentificationCodeQualifier 
                        sIdentificationCodeQualifierName = "SecondaryPayer";
                        break;
                    }

                case "TTP":
                    {
                        // NM1IdentificationCodeQualifier 
                        sIdentificationCodeQualifierName = "TertiaryPayer";
                        break;
                    }

                case "13":
                    {
                        // NM1IdentificationCodeQualifier 
                        sIdentificationCodeQualifierName = "ContractedServiceProvider";
                        break;
                    }

                // An unknown qualifier returns false and leaves the caller's value unchanged.
                default:
                    {
                        // NM1IdentificationCodeQualifier 
                        return false;
                    }
            }

            return bResult;
        }

        /// <summary>
        /// Maps the insurance type code qualifier.
        /// </summary>
        /// <param name="sIdentificationCodeQualifier">The s identification code qualifier.</param>
        /// <param name="sIdentificationCodeQualifierName">Name of the s identification code qualifier.</param>
        /// <returns></returns>
        protected virtual bool MapInsuranceTypeCodeQualifier(string sIdentificationCodeQualifier, ref string sIdentificationCodeQualifierName)
        {
            bool bResult = true;
            switch (sIdentificationCodeQualifier)
            {
                case "47":
                    {
                        // InsuranceIdentificationCodeQualifier 
                        sIdentificationCodeQualifierName = "Medicare Secondary, Other Liability Insurance is Primary";
                        break;
                    }

                case "CP":
                    {
                        // InsuranceIdentificationCodeQualifier 
                        sIdentificationCodeQualifierName = "Medicare Conditionally Primary";
                        break;
                    }

                case "MC":
                    {
                        // InsuranceIdentificationCodeQualifier 
                        sIdentificationCodeQualifierName = "Medicaid";
                        break;
                    }

                case "MP":
                    {
                        // InsuranceIdentificationCodeQualifier 
                        sIdentificationCodeQualifierName = "Medicare Primary";
                        break;
                    }

                case "OT":
                    {
                        // InsuranceIdentificationCodeQualifier 
                        sIdentificationCodeQualifierName = "Other (Used for Medicare Part D)";
                        break;
                    }

                // An unknown insurance type is passed through as its code, and the result is still
                // true.
                default:
                    {
                        // InsuranceIdentificationCodeQualifier 
                        sIdentificationCodeQualifierName = sIdentificationCodeQualifier;
                        break;
                    }
            }

            return bResult;
        }

        /// <summary>
        /// Maps the eb type code qualifier.
        /// </summary>
        /// <param name="sIdentificationCodeQualifier">The s identification code qualifier.</param>
        /// <param name="sIdentificationCodeQualifierName">Name of the s identification code qualifier.</param>
        /// <returns></returns>
        protected virtual bool MapEBTypeCodeQualifier(string sIdentificationCodeQualifier, ref string sIdentificationCodeQualifierName)
        {
            bool bResult = true;
            switch (sIdentificationCodeQualifier)
            {
                case "1":
                    {
                        // EBIdentificationCodeQualifier 
                        sIdentificationCodeQualifierName = "Active coverage";
                        break;
                    }

                case "I":
                case "6":
                    {
                        // EBIdentificationCodeQualifier 
                        sIdentificationCodeQualifierName = "Not covered";
                        break;
                    }

                case "G":
                    {
                        // EBIdentificationCodeQualifier 
                        sIdentificationCodeQualifierName = "Out of pocket (Stop loss)";
                        break;
                    }

                case "V":
                    {
                        // EBIdentificationCodeQualifier 
                        sIdentificationCodeQualifierName = "Cannot process";
                        break;
                    }

                // An unknown EB code is passed through unchanged, and the result is still true.
                default:
                    {
                        // EBIdentificationCodeQualifier 
                        sIdentificationCodeQualifierName = sIdentificationCodeQualifier;
                        break;
                    }
            }

            return bResult;
        }

        /// <summary>
        /// Maps the service type code qualifier.
        /// </summary>
        /// <param name="sIdentificationCodeQualifier">The s identification code qualifier.</param>
        /// <param name="sIdentificationCodeQualifierName">Name of the s identification code qualifier.</param>
        /// <returns></returns>
        protected virtual bool MapServiceTypeCodeQualifier(string sIdentificationCodeQualifier, ref string sIdentificationCodeQualifierName)
        {
            bool bResult = true;
            switch (sIdentificationCodeQualifier)
            {
                case "88":
                    {
                        // EBServiceTypeCodeQualifier 
                        sIdentificationCodeQualifierName = "Pharmacy";
                        break;
                    }

                case "90":
                    {
                        // EBServiceTypeCodeQualifier 
                        sIdentificationCodeQualifierName = "Mail Order Prescription Drug";
                        break;
                    }

                case "30":
                    {
                        // EBServiceTypeCodeQualifier 
                        sIdentificationCodeQualifierName = "Health Plan Benefit Coverage";
                        break;
                    }

                default:
                    {
                        // An empty service type is reported as the specialty or long-term care
                        // text, which points to the MSG segment.
                        if (string.IsNullOrEmpty(sIdentificationCodeQualifier))
                        {
                            // EBServiceTypeCodeQualifier 
                            sIdentificationCodeQualifierName = "Specialty Pharmacy or LTC (See MSG segment)";
                        }
                        else
                        {
                            // EBServiceTypeCodeQualifier 
                            sIdentificationCodeQualifierName = sIdentificationCodeQualifier;
                        }

                        break;
                    }
            }

            return bResult;
        }

        /// <summary>
        /// Maps the dependent relation type code qualifier.
        /// </summary>
        /// <param name="individualRelationshipCode">The individual relationship code.</param>
        /// <param name="dependentRelation">The dependent relation.</param>
        /// <returns></returns>
        protected virtual bool MapDependentRelationTypeCodeQualifier(string individualRelationshipCode, ref string dependentRelation)
        {
            bool bResult = true;
            switch (individualRelationshipCode)
            {
                case "01":
                    {
                        // EBIdentificationCodeQualifier 
                        dependentRelation = "Spouse";
                        break;
                    }

                case "19":
                    {
                        // EBIdentificationCodeQualifier 
                        dependentRelation = "Child";
                        break;
                    }

                case "21":
                    {
                        // EBIdentificationCodeQualifier 
                        dependentRelation = "Unknown";
                        break;
                    }

                case "34":
                    {
                        // EBIdentificationCodeQualifier 
                        dependentRelation = "Other Adult";
                        break;
                    }

                // An unknown relationship code is passed through unchanged.
                default:
                    {
                        // EBIdentificationCodeQualifier 
                        dependentRelation = individualRelationshipCode;
                        break;
                    }
            }

            return bResult;
        }

        /// <summary>
        /// Maps the student status type code qualifier.
        /// </summary>
        /// <param name="studentStatusCode">The student status code.</param>
        /// <param name="studentStatus">The student status.</param>
        /// <returns></returns>
        protected virtual bool MapStudentStatusTypeCodeQualifier(string studentStatusCode, ref string studentStatus)
        {
            bool bResult = true;
            switch (studentStatusCode)
            {
                case "F":
                    {
                        // EBIdentificationCodeQualifier
                        studentStatus = "Full-time";
                        break;
                    }

                case "N":
                    {
                        // EBIdentificationCodeQualifier
                        studentStatus = "Not a student";
                        break;
                    }

                case "P":
                    {
                        // EBIdentificationCodeQualifier
                        studentStatus = "Part-time";
                        break;
                    }

                // An unknown student status is passed through unchanged.
                default:
                    {
                        // EBIdentificationCodeQualifier
                        studentStatus = studentStatusCode;
                        break;
                    }
            }

            return bResult;
        }

        /// <summary>
        /// Interchanges the acknowledge note.
        /// </summary>
        /// <param name="code">The code.</param>
        /// <returns></returns>
        protected string interchangeAcknowledgeNote(string code)
        {
            string interchgAckNote = string.Empty;
            // An unknown code, including a null one, gives an empty note.
            switch (code)
            {
                case "000":
                    interchgAckNote = "No error";
                    break;

                case "001":
                    interchgAckNote = "The Interchange Control Number in the Header and Trailer Do Not Match. The Value From the Header is Used in the Acknowledgment.";
                    break;

                case "002":
                    interchgAckNote = "This Standard as Noted in the Control Standards Identifier is Not Supported.";
                    break;

                case "003":
                    interchgAckNote = "This Version of the Controls is Not Supported";
                    break;

                case "004":
                    interchgAckNote = "The Segment Terminator is Invalid";
                    break;

                case "005":
                    interchgAckNote = "Invalid Interchange ID Qualifier for Sender";
                    break;

                case "006":
                    interchgAckNote = "Invalid Interchange Sender ID";
                    break;

                case "007":
                    interchgAckNote = "Invalid Interchange ID Qualifier for Receiver";
                    break;

                case "008":
                    interchgAckNote = "Invalid Interchange Receiver ID";
                    break;

                case "009":
                    interchgAckNote = "Unknown Interchange Receiver ID";
                    break;

                case "010":
                    interchgAckNote = "Invalid Authorization Information Qualifier Value";
                    break;

                case "011":
                    interchgAckNote = "Invalid Authorization Information Value";
                    break;

                case "012":
                    interchgAckNote = "Invalid Security Information Qualifier Value";
                    break;

                case "013":
                    interchgAckNote = "Invalid Security Information Value";
                    break;

                case "014":
                    interchgAckNote = "Invalid Interchange Date Value";
                    break;

                case "015":
                    interchgAckNote = "Invalid Interchange Time Value";
                    break;

                case "016":
                    interchgAckNote = "Invalid Interchange Standards Identifier Value";
                    break;

                case "017":
                    interchgAckNote = "Invalid Interchange Version ID Value";
                    break;

                case "018":
                    interchgAckNote = "Invalid Interchange Control Number Value";
                    break;

                case "019":
                    interchgAckNote = "Invalid Acknowledgment Requested Value";
                    break;

                case "020":
                    interchgAckNote = "Invalid Test Indicator Value";
                    break;

                case "021":
                    interchgAckNote = "Invalid Number of Included Groups Value";
                    break;

                case "022":
                    interchgAckNote = "Invalid Control Structure";
                    break;

                case "023":
                    interchgAckNote = "Improper (Premature) End-of-File (Transmission)";
                    break;

                case "024":
                    interchgAckNote = "Invalid Interchange Content (e.g., Invalid GS Segment)";
                    break;

                case "025":
                    interchgAckNote = "Duplicate Interchange Control Number";
                    break;

                case "026":
                    interchgAckNote = "Invalid Data Element Separator";
                    break;

                case "027":
                    interchgAckNote = "Invalid Component Element Separator";
                    break;

                case "028":
                    interchgAckNote = "Invalid Delivery Date in Deferred Delivery Request";
                    break;

                case "029":
                    interchgAckNote = "Invalid Delivery Time in Deferred Delivery Request";
                    break;

                case "030":
                    interchgAckNote = "Invalid Delivery Time Code in Deferred Delivery Request";
                    break;

                case "031":
                    interchgAckNote = "Invalid Grade of Service Code";
                    break;
            }

            return interchgAckNote;
        }

        /// <summary>
        /// Aaas the reject code desciption.
        /// </summary>
        /// <param name="code">The code.</param>
        /// <returns></returns>
        protected string AAARejectCodeDesciption(string code)
        {
            string codeDescription = string.Empty;
            // The code must not be null, because ToUpper is called on it. An unknown code gives an
            // empty description.
            switch (code.ToUpper())
            {
                case "04":
                    codeDescription = "Authorized Quantity Exceeded";
                    break;

                case "15":
                    codeDescription = "Required application data missing";
                    break;

                case "41":
                    codeDescription = "Authorization/Access Restrictions";
                    break;

                case "42":
                    codeDescription = "Unable to Respond at Current Time";
                    break;

                case "43":
                    codeDescription = "Invalid/Missing Provider Identification";
                    break;

                case "44":
                    codeDescription = "Invalid/Missing Provider Name";
                    break;

                case "45":
                    codeDescription = "Invalid/Missing Provider Specialty";
                    break;

                case "46":
                    codeDescription = "Invalid/Missing Provider Phone Number";
                    break;

                case "47":
                    codeDescription = "Invalid/Missing Provider State";
                    break;

                case "48":
                    codeDescription = "Invalid/Missing Referring Provider Identification Number";
                    break;

                case "49":
                    codeDescription = "Provider is Not Primary Care Physician";
                    break;

                case "51":
                    codeDescription = "Provider Not on File";
                    break;

                case "52":
                    codeDescription = "Service Dates Not Within Provider Plan Enrollment";
                    break;

                case "53":
                    codeDescription = "Inquired Benefit Inconsistent with Provider Type";
                    break;

                case "54":
                    codeDescription = "Inappropriate Product/Service ID Qualifier";
                    break;

                case "55":
                    codeDescription = "Inappropriate Product/Service ID";
                    break;

                case "56":
                    codeDescription = "Inappropriate Date";
                    break;

                case "57":
                    codeDescription = "Invalid/Missing Date(s) of Service";
                    break;

                case "58":
                    codeDescription = "Invalid/Missing Date-of-Birth";
                    break;

                case "60":
                    codeDescription = "Date of Birth Follows Date(s) of Service";
                    break;

                case "61":
                    codeDescription = "Date of Death Precedes Date(s) of Service";
                    break;

                case "62":
                    codeDescription = "Date of Service Not Within Allowable Inquiry Period";
                    break;

                case "63":
                    codeDescription = "Date of Service in Future";
                    break;

                case "64":
                    codeDescription = "Invalid/Missing Patient ID";
                    break;

                case "65":
                    codeDescription = "Invalid/Missing Patient Name";
                    break;

                case "66":
                    codeDescription = "Invalid/Missing Patient Gender Code";
                    break;

                case "67":
                    codeDescription = "Patient Not Found";
                    break;

                case "68":
                    codeDescription = "Duplicate Patient ID Number";
                    break;

                case "69":
                    codeDescription = "Inconsistent with Patient’s Age";
                    break;

                case "70":
                    codeDescription = "Inconsistent with Patient’s Gender";
                    break;

                case "71":
                    codeDescription = "Patient Birth Date Does Not Match That for the Patient on the Database";
                    break;

                case "72":
                    codeDescription = "Invalid/Missing Subscriber/Insured ID";
                    break;

                case "73":
                    codeDescription = "Invalid/Missing Subscriber/Insured Name";
                    break;

                case "74":
                    codeDescription = "Invalid/Missing Subscriber/Insured Gender Code";
                    break;

                case "75":
                    codeDescription = "Subscriber/Insured Not Found";
                    break;

                case "76":
                    codeDescription = "Duplicate Subscriber/Insured ID Number";
                    break;

                case "77":
                    codeDescription = "Subscriber Found, Patient Not Found";
                    break;

                case "78":
                    codeDescription = "Subscriber/Insured Not in Group/Plan Identified";
                    break;

                case "79":
                    codeDescription = "Invalid Participant Identification";
                    break;

                case "80":
                    codeDescription = "No Response received - Transaction Terminated";
                    break;

                case "97":
                    codeDescription = "Invalid or Missing Provider Address";
                    break;

                case "T4":
                    codeDescription = "Payer Name or Identifier Missing";
                    break;
            }

            return codeDescription;
        }

        /// <summary>
        /// Aaas the followup action code description.
        /// </summary>
        /// <param name="code">The code.</param>
        /// <returns></returns>
        protected string AAAFollowupActionCodeDescription(string code)
        {
            string codeDescription = string.Empty;
            // The code must not be null. An unknown code gives an empty description.
            switch (code.ToUpper())
            {
                case "C":
                    codeDescription = "Please Correct and Resubmit";
                    break;

                case "N":
                    codeDescription = "Resubmission Not Allowed";
                    break;

                case "R":
                    codeDescription = "Resubmission Allowed";
                    break;

                case "P":
                    codeDescription = "Please Resubmit Original Transaction";
                    break;

                case "S":
                    codeDescription = "Do Not Resubmit; Inquiry Initiated to a Third Party";
                    break;

                case "W":
                    codeDescription = "Please Wait 30 Days and Resubmit";
                    break;

                case "X":
                    codeDescription = "Please Wait 10 Days and Resubmit";
                    break;

                case "Y":
                    codeDescription = "Do Not Resubmit; We Will Hold Your Request and Respond Again Shortly";
                    break;
            }

            return codeDescription;
        }

        /// <summary>
        /// Ak3s the data segment syntax error description.
        /// </summary>
        /// <param name="code">The code.</param>
        /// <returns></returns>
        protected string AK3DataSegmentSyntaxErrorDescription(string code)
        {
            string codeDescription = string.Empty;
            // The code must not be null. An unknown code gives an empty description.
            switch (code.ToUpper())
            {
                case "1":
                    codeDescription = "Unrecognized segment ID";
                    break;

                case "2":
                    codeDescription = "Unexpected segment";
                    break;

                case "3":
                    codeDescription = "Mandatory segment missing";
                    break;

                case "4":
                    codeDescription = "Loop Occurs Over Maximum Times";
                    break;

                case "5":
                    codeDescription = "Segment Exceeds Maximum Use";
                    break;

                case "6":
                    codeDescription = "Segment Not in Defined Transaction Set";
                    break;

                case "7":
                    codeDescription = "Segment Not in Proper Sequence";
                    break;

                case "8":
                    codeDescription = "Segment Has Data Element Errors";
                    break;
            }

            return codeDescription;
        }

        /// <summary>
        /// Ak4s the data element syntax error description.
        /// </summary>
        /// <param name="code">The code.</param>
        /// <returns></returns>
        protected string AK4DataElementSyntaxErrorDescription(string code)
        {
            string codeDescription = string.Empty;
            // The code must not be null. Codes compare as text, so "10" is matched whole and not
            // read as "1".
            switch (code.ToUpper())
            {
                case "1":
                    codeDescription = "Mandatory data element missing";
                    break;

                case "2":
                    codeDescription = "Conditional required data element missing";
                    break;

                case "3":
                    codeDescription = "Too many data elements";
                    break;

                case "4":
                    codeDescription = "Data element too short";
                    break;

                case "5":
                    codeDescription = "Data element too long";
                    break;

                case "6":
                    codeDescription = "Invalid character in data element";
                    break;

                case "7":
                    codeDescription = "Invalid code value";
                    break;

                case "8":
                    codeDescription = "Invalid Date";
                    break;

                case "9":
                    codeDescription = "Invalid Time";
                    break;

                case "10":
                    codeDescription = "Exclusion Condition Violated";
                    break;
            }

            return codeDescription;
        }

        /// <summary>
        /// Maps GS01 to an internal message name. Only HB and HS are known, and anything else gives
        /// an empty string.
        /// </summary>
        protected string FunctionalIdentifier(string code)
        {
            string fiCode = string.Empty;
            switch (code)
            {
                case "HB":
                    fiCode = "ELGRES";
                    break;

                case "HS":
                    fiCode = "ELGREQ";
                    break;
            }

            return fiCode;
        }

        /// <summary>
        /// Maps a DTP date qualifier to a field name. An unknown qualifier gives an empty string.
        /// </summary>
        protected string DTPQualifier(string code)
        {
            string fiCode = string.Empty;

            switch (code)
            {
                case "102":
                    fiCode = "IssueDate";
                    break;

                case "152":
                    fiCode = "EffectiveDateofChange";
                    break;

                case "291":
                    fiCode = "PlanEffectiveDate";
                    break;

                case "307":
                    fiCode = "EligibilityDate";
                    break;

                case "340":
                    fiCode = "COBRADateBegin";
                    break;

                case "341":
                    fiCode = "COBRADateEnd";
                    break;

                case "342":
                    fiCode = "PremiumPaidToDateBegin";
                    break;

                case "346":
                    fiCode = "PlanDateBegin";
                    break;

                case "347":
                    fiCode = "PlanDateEnd";
                    break;

                case "356":
                    fiCode = "EligibilityDateBegin";
                    break;

                case "357":
                    fiCode = "EligibilityDateEnd";
                    break;

                case "382":
                    fiCode = "EnrollmentDate";
                    break;

                case "435":
                    fiCode = "AdmissionDate";
                    break;

                case "442":
                    fiCode = "DateofDeath";
                    break;

                case "458":
                    fiCode = "CertificationDate";
                    break;

                case "472":
                    fiCode = "ServiceDate";
                    break;

                case "539":
                    fiCode = "PolicyEffectiveDate";
                    break;

                case "540":
                    fiCode = "PolicyExpirationDate";
                    break;

                case "636":
                    fiCode = "DateofLastUpdate";
                    break;

                case "771":
                    fiCode = "StatusDate";
                    break;
            }

            return fiCode;
        }

        /// <summary>
        /// Extracts the original segment XML.
        /// </summary>
        /// <returns></returns>
        public abstract XmlDocument ExtractOriginalSegmentXML();
    }
}
