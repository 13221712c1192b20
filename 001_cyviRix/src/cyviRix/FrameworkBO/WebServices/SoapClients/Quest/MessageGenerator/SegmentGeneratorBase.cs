/*
 * Provides shared helpers for classes that build HL7 segment text. LoadPartnerConfig loads a
 * partner's field-mapping XML into _fieldMapping, which FormatDate later queries for a per-field
 * date format. CreateNode, OpenParentNode and CloseParentNode return XML fragments as strings for
 * callers to join together. The RequiredFieldValidation overloads report the first blank field
 * through MissingField. objectContext and dsTable are read here but never assigned, so a subclass
 * must set them before calling LoadPartnerConfig or the row-based validation.
 */
using System;
using System.Xml;
using System.Data;
using System.Globalization;
using Neo.Core;
using Neo.Framework;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.WebServices.SoapClients.Quest.MessageGenerator
{
    public class SegmentGeneratorBase : CommonBase
    {
        /// <summary>
        /// Holds the index of the first blank field found by the last failing validation. A passing
        /// validation leaves it unchanged, so it is only meaningful right after a false result.
        /// </summary>
        protected int MissingField = -1;

        protected HL7ActionTypeObject hl7ActionTypeObject;
        protected Neo.Core.ObjectContext objectContext;

        protected XmlDocument _fieldMapping = new XmlDocument();
        protected DataSet dsTable;

        protected const string STANDARD_DATE_FORMAT = "yyyyMMddHHmmss";
        protected const string STANDARD_DATE_ONLY_FORMAT = "yyyyMMdd";

        /// <summary>
        /// Both uid strings go through new Guid, which throws FormatException for malformed text.
        /// The field mapping is read with ?. before the null check, so a missing row reaches the
        /// descriptive exception instead of a NullReferenceException.
        /// </summary>
        protected HL7PartnerMessage LoadPartnerConfig(string sPartnerMessageUid, string hl7ActionTypeObjectUid)
        {
            hl7ActionTypeObject = new HL7ActionTypeObjectFactory(objectContext).FindObject(new Guid(hl7ActionTypeObjectUid));

            HL7PartnerMessage hl7PartnerMessage = new HL7PartnerMessageFactory(objectContext).FindUnique("HL7PartnerMessageUid = {0}",
                new object[] { new Guid(sPartnerMessageUid) });

            string fieldMappingTable = hl7PartnerMessage?.FieldMappingTable;

            if (hl7PartnerMessage == null)
            {
                string sMsg = string.Format("Unable to locate HL7PartnerMessage row for HL7PartnerMessageUid = {0}", sPartnerMessageUid);
                throw GenerateException(sMsg, "SegmentGenerator.GenerateXMLSegments");
            }

            _fieldMapping = new XmlDocument();
            _fieldMapping.LoadXml(fieldMappingTable);
            _fieldMapping.PreserveWhitespace = false;

            return hl7PartnerMessage;
        }

        protected string FormatDate(string nodeName, string dateString, bool formatDateOnly)
        {
            if (dateString == null || dateString == "" || dateString.IndexOf("1/1/0001") > -1)
            {
                return "";
            }

            string sFormattedDateString = "";

            //use HL7PartnerMessages.FieldMappingTable df value to format
            // get HL7SegmentType from nodeName
            string df = "";

            if (formatDateOnly == true)
            {
                df = STANDARD_DATE_ONLY_FORMAT;
            }

            if (df == "" && _fieldMapping != null && nodeName.Length >= 3)
            {
                string nodeType = nodeName.Substring(0, 3);
                string sXPath = @"//DFT/HL7Segment[@type = '" + nodeType + @"']/HL7FieldMapping[@XPath = '//" + nodeName + @"']";

                XmlElement xmlElement = (XmlElement)_fieldMapping.SelectSingleNode(sXPath);

                if (xmlElement != null)
                {
                    df = xmlElement.GetAttribute("Formatting").ToString();
                }
            }

            if (string.Compare(df, "DATE_ONLY", true) == 0)
            {
                df = STANDARD_DATE_ONLY_FORMAT;
            }

            if (df == "")
            {
                df = STANDARD_DATE_FORMAT;
            }

            DateTime dt;

            // Input with no dash or slash must be exactly the 14-digit yyyyMMddHHmmss form, or
            // ParseExact throws; an 8-digit date-only value is rejected here. Other input goes
            // through DateTime.Parse under the current culture.
            if (!dateString.Contains("-") && !dateString.Contains("/"))
            {
                dt = DateTime.ParseExact(dateString, STANDARD_DATE_FORMAT, CultureInfo.InvariantCulture);
            }

            else
            {
                dt = DateTime.Parse(dateString);
            }
            
             sFormattedDateString = dt.ToString(df);

            return sFormattedDateString;
        }

        protected Exception GenerateException(string sMessage, string sSource)
        {
            Exception ex = new Exception(sMessage);
            ex.Source = sSource;
            return ex;
        }

        // Check for required field from collection of inputs //
        protected bool RequiredFieldValidation(ref string[] Fields)
        {
            // Each entry is trimmed, so null, empty and whitespace-only entries all count as
            // missing, and the first such index goes to MissingField. An empty array passes.
            if (Fields.Length != 0)
            {
                for (int i = 0; i < Fields.Length; i++)
                {
                    string columnString = Fields[i]?.Trim();

                    if (columnString == null || columnString == "")
                    {
                        MissingField = i;
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns only the opening tag; the caller appends the children and then CloseParentNode
        /// with the same name.
        /// </summary>
        protected string OpenParentNode(string NodeName, string NodeType)
        {
            return "<" + NodeName + " Type=\"" + NodeType + "\">";
        }

        protected string CloseParentNode(string NodeName)
        {
            return "</" + NodeName + ">";
        }

        protected string CreateNode(string NodeName, string NodeType, string ValueType, string Value)
        {
            return CreateNode(NodeName, NodeType, ValueType, Value, false);
        }

        /// <summary>
        /// ValueType is matched case-insensitively. "datetime" runs the value through FormatDate
        /// using this node's name, and "string" wraps it in CDATA so markup characters stay literal
        /// text. Any other type is appended as given.
        /// </summary>
        protected string CreateNode(string NodeName, string NodeType, string ValueType, string Value, bool formatDateOnly)
        {
            string QuestString = "<" + NodeName + " Type=\"" + NodeType + "\">";

            switch (ValueType.ToLower())
            {
                case "datetime":
                    string updatedValue = FormatDate(NodeName, Value, formatDateOnly);
                    QuestString += updatedValue;
                    break;
                case "string":
                    QuestString +=  "<![CDATA[" + Value + "]]>" ;
                    break;
                default:
                    QuestString += Value;
                    break;
            }

            QuestString += "</" + NodeName + ">";

            return QuestString;
        }

        //Create a self-closing xml node
        protected string CreateNode(string NodeName, string NodeType)
        {
            return "<" + NodeName + " Type=\"" + NodeType + "\"" + "/>";
        }

        /// <summary>
        /// Each entry is treated as a column name in row iRowIndex of the first table in dsTable. A
        /// DBNull cell converts to "" and so counts as missing, just like a blank string.
        /// </summary>
        protected bool RequiredFieldValidation(ref string[] Fields, int iRowIndex)
        {
            if (Fields.Length != 0)
            {
                for (int i = 0; i < Fields.Length; i++)
                {
                    string columnString = dsTable.Tables[0].Rows[iRowIndex][Fields[i]].ToString().Trim();

                    if (columnString == null || columnString == "")
                    {
                        MissingField = i;
                        return false;
                    }
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Pairs a visit procedure's Guid with a bill code's Guid.
    /// </summary>
    public class VisitProcedureBillCode
    {

        public Guid VisitProcedureUid { get; set; }
        public Guid BillCodeUid { get; set; }
    }
}
