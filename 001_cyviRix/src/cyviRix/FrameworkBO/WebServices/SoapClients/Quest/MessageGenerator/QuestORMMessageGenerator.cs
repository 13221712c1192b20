/*
 * Builds an HL7 v2 ORM order message for one visit and person from a grouping of procedure bill
 * codes, then renders it as delimited text. The constructor looks up the partner, the laboratory
 * and the partner's ABN message, and from them sets the two XML mapping tables and the test flag
 * that later calls read. GenerateORMMessage gets one XML message per bill code from a segment
 * generator and copies the ORC, OBR, NTE, DG1 and OBX segments of each later message into the
 * first. ConvertMessageToString then writes an MSH header from the MSH layout, followed by the
 * XML's Type="Segment" elements. Segment, CompositeElement, SubComponent and repeatComponent join
 * nested values with '|', '^', '&' and '~'.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Neo.Framework;
using cyviRix.Prm.BusinessObject;
using System.Xml;
using cyviRix.Framework.Xml;
using System.Text;
using AppService.Frameworks.Validation;

namespace cyviRix.FrameworkBO.WebServices.SoapClients.Quest.MessageGenerator
{
    /// <summary>
    /// Each instance is tied to one visit, person and bill-code grouping, fixed at construction.
    /// Partner, laboratory and mapping data are read from the database only in the constructor, so
    /// later changes to partner settings are not seen by an existing instance.
    /// </summary>
    public class QuestORMMessageGenerator
    {
        /// <summary>
        /// Object context used by the factories in the constructor and by the segment generator
        /// created in GenerateORMMessage.
        /// </summary>
        Neo.Core.ObjectContext oc;
        /// <summary>
        /// Concatenated missing-field text reported by the segment generator for every bill code.
        /// It is reset to empty each time generation passes the ORM-message and laboratory check.
        /// </summary>
        string missingFields;
        /// <summary>
        /// Bill codes for one group. Each item yields one XML message, and the group Key is passed
        /// unchanged to every segment generation call.
        /// </summary>
        System.Linq.IGrouping<Guid, VisitProcedureBillCode> visitProcedureBillCodeGrouping;
        /// <summary>
        /// The visit and person ids are passed unchanged to every GenerateXMLSegments call, so all
        /// orders in the message share one patient and visit.
        /// </summary>
        readonly Guid visitUid;
        readonly Guid personUid;
        /// <summary>
        /// Active partner found by ExternalId. When it is null, the ABN message, MSH layout and
        /// test flag are never loaded and CanGenerateMessage is false.
        /// </summary>
        HL7Partner questHL7Partner;
        /// <summary>
        /// Active laboratory found by Name. When it is null, GenerateORMMessage skips generation
        /// and returns an empty message.
        /// </summary>
        ListLaboratory questLaboratory;
        /// <summary>
        /// The partner's message row of type ABN. Its FieldMappingTable is the mapping used to
        /// generate ORM segments.
        /// </summary>
        HL7PartnerMessage questABNPartnerMessage;
        /// <summary>
        /// Segment mapping XML taken from the ABN partner message. It stays null unless both the
        /// partner and that message were found.
        /// </summary>
        string fieldMappingTable;
        /// <summary>
        /// MSH layout XML taken from the partner's HL7XmlStructure. ConvertMessageToString uses it
        /// to build the header whenever test mode is off.
        /// </summary>
        string mshFieldMappingTable;
        /// <summary>
        /// Copied from the partner's TestMode flag. When set, the embedded FieldMappingMainXML is
        /// used for the segment check and FieldMappingMSHXML for the header, in place of the stored
        /// tables.
        /// </summary>
        bool testMode = false;
        /// <summary>
        /// True only when the partner, the laboratory and a non-empty mapping table were all found.
        /// The table can only be set once the partner exists, so a true value also means
        /// GenerateORMMessage has a table to load and a partner to read.
        /// </summary>
        public bool CanGenerateMessage
        {
            get
            {
                return questHL7Partner != null && questLaboratory != null && !string.IsNullOrEmpty(fieldMappingTable);
            }
        }

        /// <summary>
        /// Segment terminator. AppendSegmentDelimiter writes each of its characters after MSH, and
        /// CreateRawMessage appends the whole array between body segments.
        /// </summary>
        private char[] _segmentDelimiter = { '\r' };
        /// <summary>
        /// Written before every MSH field and after each body segment name. Segment joins fields
        /// with a literal '|' instead of this field, so changing one without the other would mix
        /// separators.
        /// </summary>
        private string fieldDelimiter = "|";
        /// <summary>
        /// Embedded MSH layout used in test mode. GenerateMSH reads the children of MSH in document
        /// order and picks each output by the second attribute (name here, after type), so
        /// attribute order matters. Date/Time and MessageControlId treat an optional third
        /// attribute as a format. The layout starts at MSH.3 because GenerateMSH writes the first
        /// two MSH fields itself.
        /// </summary>
        protected readonly string FieldMappingMSHXML =
            "<root>" +
            "<MSH type=\"segment\">" +
            "<MSH.3 type=\"element\" name=\"SendingApplication\"><![CDATA[Dralano]]></MSH.3>" +
            "<MSH.4 type=\"element\" name=\"SendingFacility\"><![CDATA[54900382]]></MSH.4>" +
            "<MSH.5 type=\"element\" name=\"ReceivingApplicaiton\"><![CDATA[]]></MSH.5>" +
            "<MSH.6 type=\"element\" name=\"ReceivingFacility\"><![CDATA[DAL]]></MSH.6>" +
            "<MSH.7 type=\"element\" name=\"Date/Time\"></MSH.7>" +
            "<MSH.8 type=\"element\" name=\"Security\"></MSH.8>" +
            "<MSH.9 type=\"element\" name=\"MessageType\"><![CDATA[ORM]]></MSH.9>" +
            "<MSH.10 type=\"element\" name=\"MessageControlId\"></MSH.10>" +
            "<MSH.11 type=\"element\" name=\"ProcessingId\">P</MSH.11>" +
            "<MSH.12 type=\"element\" name=\"VersionId\">2.3</MSH.12>" +
            "</MSH>" +
            "</root>";
        /// <summary>
        /// Embedded ORM mapping for test mode. It lists PID, IN1, GT1, ORC, OBR, DG1 and an empty
        /// OBX segment, with IN1 and DG1 marked multiple. In this class it is only loaded to
        /// confirm that at least one HL7Segment element exists. The table handed to the segment
        /// generator is still fieldMappingTable.
        /// </summary>
        public readonly string FieldMappingMainXML =
            "<ORM DisplayAOEQuestionText=\"true\">" + Environment.NewLine +
            "  <HL7Segment type=\"PID\">" + Environment.NewLine +
            "    <HL7FieldMapping FieldName=\"SetID\" XPath=\"//PID.1\" />" + Environment.NewLine +
            "    <HL7FieldMapping FieldName=\"Patient.ExternalID\" Required=\"True\" Type=\"PatientID\" MaxLength=\"25\" XPath=\"//PID.2\" />" + Environment.NewLine +
            "    <HL7FieldMapping FieldName=\"Patient.ExternalID\" Required=\"True\" Type=\"PatientID\" MaxLength=\"25\" XPath=\"//PID.3\" />" + Environment.NewLine +
            "    <HL7FieldMapping FieldName=\"Patient.MedicalRecordNumber\" MaxLength=\"25\" XPath=\"//PID.4\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//PID.5\">" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"Patient.Person.LastName\" MaxLength=\"50\" Required=\"True\" XPath=\"//PID.5.1\" />" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"Patient.Person.FirstName\" MaxLength=\"50\" XPath=\"//PID.5.2\" />" + Environment.NewLine +
            "    </HL7FieldMapping>" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//PID.6\" />" + Environment.NewLine +
            "    <HL7FieldMapping FieldName=\"Patient.Person.Birthdate\" Type=\"Date\" Format=\"YYYYMMDD\" MaxLength=\"8\" Required=\"True\" XPath=\"//PID.7\" />" + Environment.NewLine +
            "    <HL7FieldMapping FieldName=\"Patient.Person.Gender.Name\" Type=\"Select\" List=\"Male-M,Female-F,ELSE-\" MaxLength=\"1\" XPath=\"//PID.8\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//PID.9\">" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"Patient.Person.AkaLastName\" MaxLength=\"50\" XPath=\"//PID.9.1\" />" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"Patient.Person.AkaFirstName\" MaxLength=\"50\" XPath=\"//PID.9.2\" />" + Environment.NewLine +
            "    </HL7FieldMapping>" + Environment.NewLine +
            "    <HL7FieldMapping FieldName=\"Patient.Person.RaceANSICode\" MaxLength=\"25\" XPath=\"//PID.10\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//PID.11\">" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"Patient.Person.Address1.Address1\" XPath=\"//PID.11.1\" Formatting=\"\" BusinessObject=\"Patient\" Matching=\"true\" />" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"Patient.Person.Address1.Address2\" XPath=\"//PID.11.2\" Formatting=\"\" BusinessObject=\"Patient\" Matching=\"true\" />" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"Patient.Person.Address1.City\" XPath=\"//PID.11.3\" Formatting=\"\" BusinessObject=\"Patient\" Matching=\"true\" />" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"Patient.Person.Address1.State\" XPath=\"//PID.11.4\" Formatting=\"\" BusinessObject=\"Patient\" Matching=\"true\" />" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"Patient.Person.Address1.Zip\" XPath=\"//PID.11.5\" Formatting=\"\" BusinessObject=\"Patient\" Matching=\"true\" />" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"Patient.Person.Address1.Country\" XPath=\"//PID.11.6\" Formatting=\"\" BusinessObject=\"Patient\" Matching=\"true\" />" + Environment.NewLine +
            "    </HL7FieldMapping>" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//PID.12\" />" + Environment.NewLine +
            "    <HL7FieldMapping FieldName=\"Patient.Person.Phone1.PhoneNumber\" Type=\"Phone\" MaxLength=\"22\" XPath=\"//PID.13\" />" + Environment.NewLine +
            "    <HL7FieldMapping FieldName=\"Patient.Person.Phone2.PhoneNumber\" Type=\"Phone\" MaxLength=\"22\" XPath=\"//PID.14\" />" + Environment.NewLine +
            "    <HL7FieldMapping FieldName=\"Patient.Person.Language.ExternalID\" MaxLength=\"25\" XPath=\"//PID.15\" />" + Environment.NewLine +
            "    <HL7FieldMapping FieldName=\"Patient.Person.MaritalStatus.ExternalID \" MaxLength=\"25\" XPath=\"//PID.16\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//PID.17\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//PID.18\">" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"Patient.MedicalRecordNumber\" MaxLength=\"25\" XPath=\"//PID.18.1\" />" + Environment.NewLine +
            "      <HL7FieldMapping XPath=\"//PID.18.2\" />" + Environment.NewLine +
            "      <HL7FieldMapping XPath=\"//PID.18.3\" />" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"PersonInsurancePlan.PersonInsurancePlanUid\" Type=\"Billing\" Required=\"True\" MaxLength=\"1\" XPath=\"//PID.18.4\" />" + Environment.NewLine +
            "    </HL7FieldMapping>" + Environment.NewLine +
            "    <HL7FieldMapping FieldName=\"Patient.Person.SocialSecurityNumber\" Type=\"SSN\" MaxLength=\"9\" XPath=\"//PID.19\" />" + Environment.NewLine +
            "    <HL7FieldMapping FieldName=\"Patient.Person.DriverLicenseNumber\" MaxLength=\"25\" XPath=\"//PID.20\" />" + Environment.NewLine +
            "    <HL7FieldMapping FieldName=\"Patient.Person.Ethnicity.ANSICode\" MaxLength=\"10\" XPath=\"//PID.22\" />" + Environment.NewLine +
            "    <HL7FieldMapping FieldName=\"Patient.Person.Deathdate\" Type=\"Date\" Format=\"YYYYMMDD\" MaxLength=\"8\" XPath=\"//PID.29\" />" + Environment.NewLine +
            "  </HL7Segment>" + Environment.NewLine +
            "  <HL7Segment type=\"IN1\" multiple=\"True\" sendblank=\"True\">" + Environment.NewLine +
            "    <HL7FieldMapping FieldName=\"SetID\" XPath=\"//IN1.1\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//IN1.2\" />" + Environment.NewLine +
            "    <HL7FieldMapping FieldName=\"PersonInsurancePlan.InsurancePlan.InsuranceCarrier.Corporation.ExternalID\" Type=\"InsuranceMapping\" XPath=\"//IN1.3\" />" + Environment.NewLine +
            "    <HL7FieldMapping FieldName=\"PersonInsurancePlan.InsurancePlan.InsuranceCarrier.Corporation.Name\" MaxLength=\"25\" XPath=\"//IN1.4\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//IN1.5\">" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"PersonInsurancePlan.InsurancePlan.Address.Address1\" MaxLength=\"25\" XPath=\"//IN1.5.1\" />" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"PersonInsurancePlan.InsurancePlan.Address.Address2\" MaxLength=\"25\" XPath=\"//IN1.5.2\" />" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"PersonInsurancePlan.InsurancePlan.Address.City\" MaxLength=\"15\" XPath=\"//IN1.5.3\" />" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"PersonInsurancePlan.InsurancePlan.Address.State\" MaxLength=\"2\" XPath=\"//IN1.5.4\" />" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"PersonInsurancePlan.InsurancePlan.Address.Zip\" MaxLength=\"5\" XPath=\"//IN1.5.5\" />" + Environment.NewLine +
            "    </HL7FieldMapping>" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//IN1.6\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//IN1.7\" />" + Environment.NewLine +
            "    <HL7FieldMapping FieldName=\"PersonInsurancePlan.PlanGroupID\" MaxLength=\"10\" XPath=\"//IN1.8\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//IN1.9\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//IN1.10\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//IN1.11\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//IN1.12\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//IN1.13\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//IN1.14\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//IN1.15\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//IN1.16\">" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"PersonInsurancePlan.Person.LastName\" XPath=\"//IN1.16.1\" />" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"PersonInsurancePlan.Person.FirstName\" XPath=\"//IN1.16.2\" />" + Environment.NewLine +
            "    </HL7FieldMapping>" + Environment.NewLine +
            "    <HL7FieldMapping FieldName=\"AccountInsurance.Relationship.ExternalID\" MaxLength=\"2\" XPath=\"//IN1.17\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//IN1.18\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//IN1.19\">" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"PersonInsurancePlan.Person.Address1.Address1\" MaxLength=\"25\" XPath=\"//IN1.19.1\" />" + Environment.NewLine +
            "      <HL7FieldMapping XPath=\"//IN1.19.2\" />" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"PersonInsurancePlan.Person.Address1.City\" MaxLength=\"15\" XPath=\"//IN1.19.3\" />" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"PersonInsurancePlan.Person.Address1.State\" MaxLength=\"2\" XPath=\"//IN1.19.4\" />" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"PersonInsurancePlan.Person.Address1.Zip\" MaxLength=\"5\" XPath=\"//IN1.19.5\" />" + Environment.NewLine +
            "    </HL7FieldMapping>" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//IN1.20\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//IN1.21\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//IN1.22\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//IN1.23\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//IN1.24\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//IN1.25\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//IN1.26\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//IN1.27\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//IN1.28\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//IN1.29\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//IN1.30\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//IN1.31\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//IN1.32\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//IN1.33\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//IN1.34\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//IN1.35\" />" + Environment.NewLine +
            "    <HL7FieldMapping FieldName=\"PersonInsurancePlan.PlanMemberID\" MaxLength=\"15\" XPath=\"//IN1.36\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//IN1.37\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//IN1.38\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//IN1.39\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//IN1.40\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//IN1.41\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//IN1.42\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//IN1.43\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//IN1.44\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//IN1.45\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//IN1.46\" />" + Environment.NewLine +
            "    <HL7FieldMapping FieldName=\"T\" Type=\"Billing\" MaxLength=\"1\" XPath=\"//IN1.47\" />" + Environment.NewLine +
            "  </HL7Segment>" + Environment.NewLine +
            "  <HL7Segment type=\"GT1\">" + Environment.NewLine +
            "    <HL7FieldMapping FieldName=\"SetID\" XPath=\"//GT1.1\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//GT1.2\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//GT1.3\">" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"Person.LastName\" MaxLength=\"24\" XPath=\"//GT1.3.1\" />" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"Person.FirstName\" MaxLength=\"24\" XPath=\"//GT1.3.2\" />" + Environment.NewLine +
            "    </HL7FieldMapping>" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//GT1.4\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//GT1.5\">" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"Person.Address1.Address1\" MaxLength=\"25\" XPath=\"//GT1.5.1\" />" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"Person.Address1.Address2\" MaxLength=\"25\" XPath=\"//GT1.5.2\" />" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"Person.Address1.City\" MaxLength=\"15\" XPath=\"//GT1.5.3\" />" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"Person.Address1.State\" MaxLength=\"2\" XPath=\"//GT1.5.4\" />" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"Person.Address1.Zip\" MaxLength=\"5\" XPath=\"//GT1.5.5\" />" + Environment.NewLine +
            "    </HL7FieldMapping>" + Environment.NewLine +
            "    <HL7FieldMapping FieldName=\"Person.Phone1.PhoneNumber\" Type=\"Phone\" MaxLength=\"10\" XPath=\"//GT1.6\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//GT1.7\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//GT1.8\" />" + Environment.NewLine +
            "    <HL7FieldMapping FieldName=\"Person.Gender.Name\" Type=\"Select\" List=\"Male-M,Female-F,-U,ELSE-U\" MaxLength=\"1\" XPath=\"//GT1.9\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//GT1.10\" />" + Environment.NewLine +
            "    <HL7FieldMapping FieldName=\"Visit.Account.ResponsiblePartyRelationship.ExternalID\" MaxLength=\"2\" XPath=\"//GT1.11\" />" + Environment.NewLine +
            "  </HL7Segment>" + Environment.NewLine +
            "  <HL7Segment type=\"ORC\">" + Environment.NewLine +
            "    <HL7FieldMapping FieldName=\"NW\" XPath=\"//ORC.1\" />" + Environment.NewLine +
            "    <HL7FieldMapping FieldName=\"ObservationOrder.CyvirixAccessionNumber\" MaxLength=\"20\" Required=\"True\" XPath=\"//ORC.2\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//ORC.3\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//ORC.4\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//ORC.5\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//ORC.6\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//ORC.7\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//ORC.8\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//ORC.9\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//ORC.10\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//ORC.11\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//ORC.12\">" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"Provider.NPI\" XPath=\"//ORC.12.1\" />" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"Provider.Person.LastName\" Required=\"True\" XPath=\"//ORC.12.2\" />" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"Provider.Person.FirstName\" XPath=\"//ORC.12.3\" />" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"Provider.ExternalID\" XPath=\"//ORC.12.4\" />" + Environment.NewLine +
            "    </HL7FieldMapping>" + Environment.NewLine +
            "    <HL7FieldMapping Fieldname=\"Visit.ServiceSite.Name\" XPath=\"//ORC.13\" />" + Environment.NewLine +
            "  </HL7Segment>" + Environment.NewLine +
            "  <HL7Segment type=\"OBR\">" + Environment.NewLine +
            "    <HL7FieldMapping FieldName=\"1\" XPath=\"//OBR.1\" />" + Environment.NewLine +
            "    <HL7FieldMapping FieldName=\"ObservationOrder.CyvirixAccessionNumber\" MaxLength=\"20\" Required=\"True\" XPath=\"//OBR.2\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//OBR.3\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//OBR.4\">" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"\" XPath=\"//OBR.4.1\" />" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"\" XPath=\"//OBR.4.2\" />" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"\" XPath=\"//OBR.4.3\" />" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"VisitSOSP.Procedure.Code\" XPath=\"//OBR.4.4\" />" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"VisitSOSP.Procedure.ShortDescription\" Required=\"True\" XPath=\"//OBR.4.5\" />" + Environment.NewLine +
            "    </HL7FieldMapping>" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//OBR.5\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//OBR.6\" />" + Environment.NewLine +
            "    <HL7FieldMapping FieldName=\"ObservationOrder.OrderDate\" Type=\"CollectionDateTime\" Required=\"True\" MaxLength=\"26\" XPath=\"//OBR.7\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//OBR.8\" />" + Environment.NewLine +
            "    <HL7FieldMapping FieldName=\"\" Type=\"CollectionVolume\" XPath=\"//OBR.9\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//OBR.10\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//OBR.11\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//OBR.12\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//OBR.13\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//OBR.14\" />" + Environment.NewLine +
            "    <HL7FieldMapping FieldName=\"\" Type=\"SourceOfSpecimen\" XPath=\"//OBR.15\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//OBR.16\">" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"Provider.NPI\" XPath=\"//OBR.16.1\" />" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"Provider.Person.LastName\" Required=\"True\" XPath=\"//OBR.16.2\" />" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"Provider.Person.FirstName\" XPath=\"//OBR.16.3\" />" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"Provider.ExternalID\" XPath=\"//OBR.16.4\" />" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"Provider.Person.Address1.City\" XPath=\"//OBR.16.14\" />" + Environment.NewLine +
            "    </HL7FieldMapping>" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//OBR.17\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//OBR.18\" />" + Environment.NewLine +
            "  </HL7Segment>" + Environment.NewLine +
            "  <HL7Segment type=\"DG1\" multiple=\"True\">" + Environment.NewLine +
            "    <HL7FieldMapping FieldName=\"SetID\" XPath=\"//DG1.1\" />" + Environment.NewLine +
            "    <HL7FieldMapping FieldName=\"\" MaxLength=\"3\" XPath=\"//DG1.2\" />" + Environment.NewLine +
            "    <HL7FieldMapping XPath=\"//DG1.3\">" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"VisitDiagnosis.Diagnosis.Code\" MaxLength=\"8\" XPath=\"//DG1.3.1\" />" + Environment.NewLine +
            "      <HL7FieldMapping FieldName=\"VisitDiagnosis.Diagnosis.Name\" MaxLength=\"80\" XPath=\"//DG1.3.2\" />" + Environment.NewLine +
            "    </HL7FieldMapping>" + Environment.NewLine +
            "  </HL7Segment>" + Environment.NewLine +
            "  <HL7Segment type=\"OBX\" />" + Environment.NewLine +
            "</ORM>";
        /// <summary>
        /// Stores the inputs and performs every lookup the instance needs. When a lookup finds no
        /// row, the affected fields stay null or false, which CanGenerateMessage reports instead of
        /// an exception here.
        /// </summary>
        public QuestORMMessageGenerator(Neo.Core.ObjectContext oc, System.Linq.IGrouping<Guid, VisitProcedureBillCode> visitProcedureBillCodeGrouping, Guid visitUid, Guid personUid)
        {
            this.oc = oc;
            this.visitUid = visitUid;
            this.personUid = personUid;
            this.visitProcedureBillCodeGrouping = visitProcedureBillCodeGrouping;
            // Only a partner with Inactive = 0 and an ExternalId equal to the literal qualifies.
            // The laboratory lookup below applies the same active filter to Name.
            questHL7Partner = new HL7PartnerFactory(oc).FindFirst("ExternalId = {0} and Inactive = 0", "Quest");
            // if the QuestPartner exist then try to do the next step for searching the field mapping table
            questLaboratory = new ListLaboratoryFactory(oc).FindFirst("Name = {0} and Inactive = 0", "Quest");
            // The ABN message, MSH layout and test flag all come from the partner, so they are
            // loaded only when the partner exists.
            if (questHL7Partner != null)
            {
                // Matches on the partner's key and MessageType ABN. If no row matches,
                // fieldMappingTable stays null and CanGenerateMessage returns false.
                questABNPartnerMessage = new HL7PartnerMessageFactory(oc).FindFirst("HL7PartnerUid = {0} and MessageType = {1}", questHL7Partner.HL7PartnerUid
                    , "ABN");
                // Stored as found, even if null or empty. ConvertMessageToString hands it to
                // XmlLib whenever test mode is off.
                mshFieldMappingTable = questHL7Partner.HL7XmlStructure;
                // for the quest test
                if (questHL7Partner.TestMode)
                {
                    // Set only here, so a partner without TestMode, or no partner at all, always
                    // uses the stored tables.
                    testMode = true;
                }
            }
            if (questABNPartnerMessage != null)
            {
                // The ABN message's table serves as the ORM field mapping for every bill code.
                fieldMappingTable = questABNPartnerMessage.FieldMappingTable;
            }

        }


        /// <summary>
        ///  generate the ORM message based on the table VisitProcedureBillCodeGrouping
        /// </summary>
        public CommandResult<string> GenerateORMMessage()
        {
            // Stays empty, and is returned as a successful empty result, when the partner has no
            // active ORM message or no laboratory was found.
            string rawMsg = "";
            // load up the entire message field structure first
            XmlDocument doc = new XmlDocument();
            // Outside test mode the stored table is parsed, so fieldMappingTable must hold valid
            // XML. Check CanGenerateMessage before calling.
            if (!testMode)
            {
                doc.LoadXml(fieldMappingTable);
            }
            else
            {
                // for the testing
                doc.LoadXml(FieldMappingMainXML);
            }
            doc.PreserveWhitespace = false;

            XmlNode nd = doc.DocumentElement;
            // Searches the whole document for HL7Segment elements. The parsed document is used
            // only for this count and plays no part in the output.
            XmlNodeList list = nd.SelectNodes("//HL7Segment");
            if (list.Count == 0)
            {
                // A mapping without segments is reported by throwing, not through a failed
                // CommandResult, so callers must handle the exception.
                throw new Exception("Cannot find any xml segments with value HL7Segment in the field mapping");
            }
            // if the quest laboratory is null then that tell us to not send this message to quest

            bool ormMessageExistedQuest = questHL7Partner.HL7PartnerMessageHL7Partner.Any(x => x.MessageType == "ORM" && x.Inactive == false);

            // Generation runs only when an active ORM partner message exists and a laboratory was
            // found. Reaching the partner check outside test mode means the partner is non-null,
            // because fieldMappingTable is set only after the partner was found. In test mode,
            // testMode itself is set only when the partner exists.
            if (ormMessageExistedQuest && questLaboratory != null)
            {
                // One generator serves every bill code. Its setID is written and its missingFields
                // read on each pass, so it is created once before the loop.
                ORMSegmentGenerator ORMSG = new ORMSegmentGenerator(oc);
                // 1-based position of the current bill code. It feeds the generator's set ID and
                // tells the first message apart from later ones.
                int sendCounter = 1;
                // Cleared so that missing-field text from an earlier call on this instance does
                // not carry into this one.
                missingFields = "";
                // do a loop for the visitProcedureBillCode in the visitProcedureBillCodeGrouping
                foreach (VisitProcedureBillCode visitProcedureBillCode in visitProcedureBillCodeGrouping)
                {
                    // Assigned before each call so the generator numbers this order's segments.
                    // For three bill codes the values are 1, 2 and 3.
                    ORMSG.setID = sendCounter;
                    // Every call gets the same person, visit, mapping table and group key; only
                    // the procedure uid changes from one bill code to the next.
                    string newMessage = ORMSG.GenerateXMLSegments
                        (personUid, visitProcedureBillCode.VisitProcedureUid, visitUid, fieldMappingTable, visitProcedureBillCodeGrouping.Key);
                    // Appended rather than assigned, so after the loop the field holds what the
                    // generator reported for each bill code, in loop order.
                    missingFields += ORMSG.missingFields;
                    // The first message becomes the base document, and each later one adds its
                    // ORC, OBR, last NTE, DG1 and OBX segments. With three bill codes the result
                    // is the first message plus two more ORC/OBR groups at its end. PID, IN1 and
                    // GT1 of the later messages are not copied.
                    if (sendCounter > 1)
                    {
                        rawMsg = AppXMlOBRORCDG1(rawMsg, newMessage);
                    }
                    else { rawMsg = newMessage; }
                    // Incremented after the merge so the next pass sees a value above 1 and takes
                    // the merge branch.
                    sendCounter++;
                }
            }
            // Always a success result. Gaps found while generating are kept in missingFields and
            // are not reported here.
            return CommandResult.Success(rawMsg);
        }

        /// <summary>
        ///  convert this message to a string
        /// </summary>
        /// <param name="xmlString"></param>
        /// <param name="messageControlId"></param>
        public string ConvertMessageToString(string xmlString, int messageControlId)
        {
            XmlLib xmlLib = new XmlLib(xmlString);
            char[] segmentDelimiter = HL7Partner.ConvertCommaByteListToCharArray("13");
            StringBuilder sb = new StringBuilder();
            XmlLib mshField;
            // Test mode takes the header layout from FieldMappingMSHXML; otherwise it comes from
            // the partner's HL7XmlStructure.
            if (testMode)
            {
                mshField = new XmlLib(FieldMappingMSHXML);
            }
            else
            {
                mshField = new XmlLib(mshFieldMappingTable);
            }
            // The header comes first and ends with the segment delimiter, so the body from
            // CreateRawMessage starts a new segment. The message XML is passed as well, so MSH
            // values present in it override the layout.
            sb.Append(this.GenerateHeader(mshField, messageControlId, xmlString));
            sb.Append(this.CreateRawMessage(xmlString));
            return sb.ToString();
        }
        /// <summary>
        /// Renders each Type="Segment" element in document order as its name, '|', and the text
        /// from Segment, with _segmentDelimiter between segments. For PID and OBR elements whose
        /// fields render as '1||X' and '1|Y', the output is 'PID|1||X', the delimiter, then
        /// 'OBR|1|Y'. The attribute match is case-sensitive on 'Segment'.
        /// </summary>
        public string CreateRawMessage(string xmlMsg)
        {
            XmlDocument doc = new XmlDocument();
            StringBuilder sb = new StringBuilder();

            doc.LoadXml(xmlMsg);
            // The '//' path matches segment-marked elements at any depth, not only direct children
            // of the root.
            XmlNodeList nodeList = doc.DocumentElement.SelectNodes("//*[@Type = \"Segment\"]");
            for (int i = 0; i < nodeList.Count; i++)
            {
                // MSH comes from GenerateHeader, so MSH elements are left out of the body here,
                // and EVN elements are left out as well.
                if (nodeList[i].Name != "MSH" && nodeList[i].Name != "EVN")
                {
                    sb.Append(nodeList[i].Name).Append(fieldDelimiter);
                    string s = Segment(nodeList[i]);
                    sb.Append(s);

                    // Compares against the full node list, so no delimiter follows the final node.
                    // If that final node is a skipped MSH or EVN, the text ends with the delimiter
                    // written after the segment before it.
                    if (i != nodeList.Count - 1)
                    {
                        sb.Append(_segmentDelimiter);
                    }
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// To send one message to one person
        /// </summary>
        /// <param name="preXml"></param>
        /// <param name="xmlToApp"></param>
        /// <returns></returns>
        private string AppXMlOBRORCDG1(string preXml, string xmlToApp)
        {
            // xmlToApp is the newly generated message that segments are copied from; preXml is the
            // accumulated message they are added to.
            var firXml = new XmlDocument();
            var CurntXml = new XmlDocument();
            firXml.LoadXml(xmlToApp);
            XmlNode firXml_root = firXml.DocumentElement;
            XmlNode firXml_first_node = firXml.DocumentElement.FirstChild;
            // The relative path selects only direct children of the root, so segments nested
            // deeper are not found. ORC and OBR must exist, because their Name is read below
            // without a null check.
            XmlNode firRecord_ORC = firXml_root.SelectSingleNode("ORC");
            XmlNode firRecord_OBR = firXml_root.SelectSingleNode("OBR");
            XmlNodeList firXml_NTE = firXml_root.SelectNodes("NTE");
            XmlNodeList firXml_DG1 = firXml_root.SelectNodes("DG1");
            XmlNodeList firXml_OBX = firXml_root.SelectNodes("OBX");

            // The accumulated document is parsed again on every call, so each added bill code
            // re-reads the whole message built so far.
            CurntXml.LoadXml(preXml);
            XmlNode CurnRecord_root = CurntXml.DocumentElement;
            XmlNode nd = CurntXml.DocumentElement.FirstChild;
            // Each copy is a new element created in the target document. It takes the source's
            // name, a Type="Segment" marker so CreateRawMessage renders it, and the source's
            // InnerXml parsed into it. Other attributes of the source element are not carried
            // over.
            XmlElement insrt_msg_ORC = CurntXml.CreateElement(firRecord_ORC.Name);
            insrt_msg_ORC.SetAttribute("Type", "Segment");
            insrt_msg_ORC.InnerXml = firRecord_ORC.InnerXml;
            // Appended at the end of the root, after everything already there, so each added bill
            // code contributes ORC, OBR, NTE, its DG1s and its OBXs in that order.
            CurnRecord_root.AppendChild(insrt_msg_ORC);
            XmlElement insrt_msg_OBR = CurntXml.CreateElement(firRecord_OBR.Name);
            insrt_msg_OBR.SetAttribute("Type", "Segment");
            insrt_msg_OBR.InnerXml = firRecord_OBR.InnerXml;
            CurnRecord_root.AppendChild(insrt_msg_OBR);
            // append the last NTE for this message
            if (firXml_NTE != null && firXml_NTE.Count >= 1)
            {
                // Only the last NTE of the new message is copied; any earlier NTE elements in it
                // are dropped.
                XmlElement insrt_msg_NTE = CurntXml.CreateElement(firXml_NTE[firXml_NTE.Count - 1].Name);
                insrt_msg_NTE.SetAttribute("Type", "Segment");
                insrt_msg_NTE.InnerXml = firXml_NTE[firXml_NTE.Count - 1].InnerXml;
                CurnRecord_root.AppendChild(insrt_msg_NTE);
            }
            // append all for DG1 for this message
            for (int i = 0; i < firXml_DG1.Count; i++)
            {
                // Every DG1 is copied in document order, so a diagnosis present in several
                // messages appears once for each of them.
                XmlElement insrt_msg_DG1 = CurntXml.CreateElement(firXml_DG1[i].Name);
                insrt_msg_DG1.SetAttribute("Type", "Segment");
                insrt_msg_DG1.InnerXml = firXml_DG1[i].InnerXml;
                CurnRecord_root.AppendChild(insrt_msg_DG1);
            }
            // append all for OBX for the message
            for (int i = 0; i < firXml_OBX.Count; i++)
            {
                // Every OBX is copied in document order after the DG1 copies.
                XmlElement insrt_msg_OBX = CurntXml.CreateElement(firXml_OBX[i].Name);
                insrt_msg_OBX.SetAttribute("Type", "Segment");
                insrt_msg_OBX.InnerXml = firXml_OBX[i].InnerXml;
                CurnRecord_root.AppendChild(insrt_msg_OBX);
            }
            // Returned as a string, so GenerateORMMessage passes it back in as preXml on the next
            // iteration.
            string outcome = CurntXml.OuterXml;
            return outcome;
        }
        /// <summary>
        /// Returns an empty string when the layout has no MSH node or that node has no children, so
        /// the output then has no header and no leading delimiter.
        /// </summary>
        protected string GenerateHeader(XmlLib xml, int messageControlId, string message)
        {
            XmlNode node;
            StringBuilder sb = new StringBuilder();
            node = xml.GetNode("//MSH");
            if (node != null && node.ChildNodes.Count > 0)
            {
                sb.Append(GenerateMSH(node, messageControlId, message));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Builds the MSH line: 'MSH', the field delimiter and the encoding characters, then one
        /// field per child of ndMSH in order, ended by the segment delimiter. A child whose name
        /// attribute matches no case contributes nothing, which moves every later field one
        /// position to the left.
        /// </summary>
        protected string GenerateMSH(XmlNode ndMSH, int messageControlId, string message)
        {
            StringBuilder sb = new StringBuilder();
            XmlDocument doc = null;

            // A null message skips the override lookup, so every field then comes from the layout.
            if (message != null)
            {
                doc = new XmlDocument();
                doc.LoadXml(message);
            }
            // The '|' just written is MSH-1, and '^~\&' is MSH-2: the component, repetition,
            // escape and subcomponent characters. The first layout child is therefore MSH-3.
            sb.Append("MSH" + fieldDelimiter + "^~\\&");
            for (int i = 0; i < ndMSH.ChildNodes.Count; i++)
            {

                XmlNode child = ndMSH.ChildNodes[i];
                int attributeCount = child.Attributes.Count;
                // The child's element name, such as MSH.3, becomes the lookup path into the
                // message XML.
                string nodeName = ndMSH.ChildNodes[i].Name;
                if (doc != null)
                {
                    string xPath = "//" + nodeName;
                    // If the message XML has non-empty text at this path, that value is written
                    // and the switch below is skipped for this child.
                    string testStr = CommonBase.GetHL7FieldValue(xPath, doc);
                    if (!string.IsNullOrEmpty(testStr))
                    {
                        string fieldValue = string.Empty;

                        XmlNodeList nodeList = doc.DocumentElement.SelectNodes("//*[@Type = \"Segment\"]");

                        // SelectSingleNode returns the first matching element anywhere in the
                        // document.
                        XmlNode node = doc.SelectSingleNode(xPath);
                        // An element whose only child is text still has child nodes, so Field
                        // handles it and returns that text, or its components joined with '^'.
                        if (node != null && node.HasChildNodes)
                        {
                            fieldValue = Field(node);
                        }
                        else { fieldValue = Element(node); }

                        // If formatting yields an empty string, the raw text from the lookup is
                        // written instead.
                        if (fieldValue != "")
                        {
                            sb.Append(fieldDelimiter + fieldValue);
                            continue;
                        }
                        else
                        {
                            sb.Append(fieldDelimiter + testStr);
                            continue;
                        }
                    }
                }

                // The second attribute of the layout child selects the case; in the embedded
                // layout that is name. For example, name="SendingFacility" writes the child's
                // text. Every child therefore needs at least two attributes.
                switch (ndMSH.ChildNodes[i].Attributes[1].Value)
                {
                    case "SendingApplication":
                        if (ndMSH.ChildNodes[i].InnerText != null)
                        {
                            sb.Append(fieldDelimiter + ndMSH.ChildNodes[i].InnerText.ToString());
                        }
                        else
                        {
                            sb.Append(fieldDelimiter);
                        }
                        break;
                    case "SendingFacility":
                        if (ndMSH.ChildNodes[i].InnerText != null)
                        {
                            sb.Append(fieldDelimiter + ndMSH.ChildNodes[i].InnerText.ToString());
                        }
                        else
                        {
                            sb.Append(fieldDelimiter);
                        }
                        break;
                    case "ReceivingApplicaiton":
                        if (ndMSH.ChildNodes[i].InnerText != null)
                        {
                            sb.Append(fieldDelimiter + ndMSH.ChildNodes[i].InnerText.ToString());
                        }
                        else
                        {
                            sb.Append(fieldDelimiter);
                        }
                        break;
                    case "ReceivingFacility":
                        if (ndMSH.ChildNodes[i].InnerText != null)
                        {
                            sb.Append(fieldDelimiter + ndMSH.ChildNodes[i].InnerText.ToString());
                        }
                        else
                        {
                            sb.Append(fieldDelimiter);
                        }
                        break;
                    // A third attribute, if present, is a .NET format string applied to the
                    // current local time. Without one, GetDate's fixed fourteen-digit format is
                    // used.
                    case "Date/Time":
                        string strFormat = string.Empty;
                        if (ndMSH.ChildNodes[i].Attributes.Count > 2)
                        {
                            strFormat = ndMSH.ChildNodes[i].Attributes[2].Value;
                        }
                        if (strFormat != string.Empty)
                        {
                            sb.Append(fieldDelimiter + GetFormatDate(strFormat));
                        }
                        else
                        {
                            sb.Append(fieldDelimiter + GetDate());
                        }
                        break;
                    case "Security":
                        if (ndMSH.ChildNodes[i].InnerText != null)
                        {
                            sb.Append(fieldDelimiter + ndMSH.ChildNodes[i].InnerText.ToString());
                        }
                        else
                        {
                            sb.Append(fieldDelimiter);
                        }
                        break;
                    // These message-type cases ignore the child's text and write fixed values. The
                    // embedded MSH.9 uses MessageType, so ORM^O01 is written even though its CDATA
                    // holds only ORM.
                    case "MessageTypeOnly":
                        sb.Append(fieldDelimiter + "ORM");
                        break;
                    case "MessageType":
                    case "MessageTypeMessageEvent":
                        sb.Append(fieldDelimiter + "ORM^O01");
                        break;
                    case "MessageTypeV251":
                        sb.Append(fieldDelimiter + "ORM^RO1^ORU_RO1");
                        break;
                    case "MessageTypeSS":
                        // The acknowledgement type is fixed inside the case, so this branch always
                        // writes the same string.
                        string SSACKType = "A01";

                        sb.Append(fieldDelimiter + "ORM^RO1^ORM_" + SSACKType);
                        break;
                    // With a third attribute as prefix, the id is zero-padded to five digits and
                    // split after the third: id 42 becomes 00042, then prefix plus '000.42'.
                    // Without a third attribute the plain number is written, e.g. 42.
                    case "MessageControlId":
                        string strFormat1 = string.Empty;
                        if (ndMSH.ChildNodes[i].Attributes.Count > 2)
                        {
                            strFormat1 = ndMSH.ChildNodes[i].Attributes[2].Value;
                        }
                        if (strFormat1 != string.Empty)
                        {
                            sb.Append(fieldDelimiter + GetFormatMessageControlId(strFormat1, messageControlId.ToString().PadLeft(5, '0')));
                        }
                        else
                        {
                            sb.Append(fieldDelimiter + messageControlId.ToString());
                        }
                        break;
                    case "ProcessingId":
                        if (ndMSH.ChildNodes[i].InnerText != null)
                        {
                            sb.Append(fieldDelimiter + ndMSH.ChildNodes[i].InnerText.ToString());
                        }
                        else
                        {
                            sb.Append(fieldDelimiter);
                        }
                        break;
                    case "VersionId":
                        if (ndMSH.ChildNodes[i].InnerText != null)
                        {
                            sb.Append(fieldDelimiter + ndMSH.ChildNodes[i].InnerText.ToString());
                        }
                        else
                        {
                            sb.Append(fieldDelimiter);
                        }
                        break;
                    case "SequenceNumber":
                        if (ndMSH.ChildNodes[i].InnerText != null)
                        {
                            sb.Append(fieldDelimiter + ndMSH.ChildNodes[i].InnerText.ToString());
                        }
                        else
                        {
                            sb.Append(fieldDelimiter);
                        }
                        break;
                    case "ContinuationPointer":
                        if (ndMSH.ChildNodes[i].InnerText != null)
                        {
                            sb.Append(fieldDelimiter + ndMSH.ChildNodes[i].InnerText.ToString());
                        }
                        else
                        {
                            sb.Append(fieldDelimiter);
                        }
                        break;
                    case "AcceptAckType":
                        if (ndMSH.ChildNodes[i].InnerText != null)
                        {
                            sb.Append(fieldDelimiter + ndMSH.ChildNodes[i].InnerText.ToString());
                        }
                        else
                        {
                            sb.Append(fieldDelimiter);
                        }
                        break;
                    case "ApplicationAckType":
                        if (ndMSH.ChildNodes[i].InnerText != null)
                        {
                            sb.Append(fieldDelimiter + ndMSH.ChildNodes[i].InnerText.ToString());
                        }
                        else
                        {
                            sb.Append(fieldDelimiter);
                        }
                        break;
                    case "CountryCode":
                        if (ndMSH.ChildNodes[i].InnerText != null)
                        {
                            sb.Append(fieldDelimiter + ndMSH.ChildNodes[i].InnerText.ToString());
                        }
                        else
                        {
                            sb.Append(fieldDelimiter);
                        }
                        break;
                    case "CharacterSet":
                        if (ndMSH.ChildNodes[i].InnerText != null)
                        {
                            sb.Append(fieldDelimiter + ndMSH.ChildNodes[i].InnerText.ToString());
                        }
                        else
                        {
                            sb.Append(fieldDelimiter);
                        }
                        break;

                    case "PrincipalLanguageOfMessage":
                        if (ndMSH.ChildNodes[i].InnerText != null)
                        {
                            sb.Append(fieldDelimiter + ndMSH.ChildNodes[i].InnerText.ToString());
                        }
                        else
                        {
                            sb.Append(fieldDelimiter);
                        }
                        break;
                    case "AlternateCharacter":
                        if (ndMSH.ChildNodes[i].InnerText != null)
                        {
                            sb.Append(fieldDelimiter + ndMSH.ChildNodes[i].InnerText.ToString());
                        }
                        else
                        {
                            sb.Append(fieldDelimiter);
                        }
                        break;
                    // Written through CompositeElement, so the layout node's child elements are
                    // joined with '^' instead of taking the node's own text.
                    case "MessageProfileIdentifier":
                        if (ndMSH.ChildNodes[i].InnerText != null)
                        {
                            sb.Append(fieldDelimiter + CompositeElement(ndMSH.ChildNodes[i]));
                        }
                        else
                        {
                            sb.Append(fieldDelimiter);
                        }
                        break;
                    // Writes a fixed identifier whatever the child contains, and nothing at all
                    // when InnerText is null.
                    case "SSMessageProfileIdentifier":

                        if (ndMSH.ChildNodes[i].InnerText != null)
                        {
                            sb.Append(fieldDelimiter + "PH_SS-Ack^SS Sender^2.16.840.1.114222.4.10.3^ISO");
                        }
                        break;
                    // Unknown names append nothing, not even the field delimiter.
                    default:
                        break;
                }
            }
            // Ends the MSH segment so the body can follow directly.
            AppendSegmentDelimiter(sb);
            return sb.ToString();
        }

        /// <summary>
        /// Returns a field's text. A text or CDATA child replaces the result, while element
        /// children are rendered and joined with '^', with no separator after the last. Children
        /// Element 'A' and Composite Element holding 'B' and 'C' give 'A^B&amp;C'. A child that is
        /// neither text, CDATA nor an element fails the XmlElement cast.
        /// </summary>
        public string Field(XmlNode node)
        {
            string s = "";
            XmlNodeList nodes2 = node.ChildNodes;

            for (int i = 0; i < nodes2.Count; i++)
            {
                String element = String.Empty;

                if (nodes2[i] != null
                    && nodes2[i].NodeType == XmlNodeType.CDATA)
                {
                    element = Element(nodes2[i]);
                    s = element;
                }
                else if (nodes2[i] != null
                    && nodes2[i].NodeType == XmlNodeType.Text)
                {
                    element = Element(nodes2[i]);
                    s = element;
                }
                else
                {
                    System.Xml.XmlElement xe = (System.Xml.XmlElement)nodes2[i];
                    string attribute_Type = xe.GetAttribute("Type");
                    if (attribute_Type == "Element" || attribute_Type == "Sub Component")
                    {
                        element = Element(nodes2[i]);
                    }
                    else if (attribute_Type == "Composite Element")
                    {
                        element += SubComponent(nodes2[i]);
                    }

                    // Separators are placed by index in the full child list, so an element of
                    // unknown Type still takes a slot and leaves an empty component between
                    // separators.
                    if (i == nodes2.Count - 1)
                        s += element;
                    else
                        s = s + element + "^";

                }
            }
            return s;
        }

        /// <summary>
        /// When the first child is CDATA, its value is returned as written; otherwise InnerText
        /// joins all descendant text. A text node passed in directly has no children and returns
        /// its own text.
        /// </summary>
        public string Element(XmlNode node)
        {
            string element = "";
            XmlNode childNode = node.FirstChild;
            if (childNode != null
                && childNode.NodeType == XmlNodeType.CDATA)
            {
                element = childNode.Value;
            }
            else
            {
                element = node.InnerText;
            }
            return element;
        }

        /// <summary>
        /// Formats the current local time with the supplied .NET format string.
        /// </summary>
        protected static string GetFormatDate(string strFormat)
        {
            return DateTime.Now.ToString(strFormat);
        }

        /// <summary>
        /// Inserts a dot after the third character and prefixes strFormat1. Ids of three characters
        /// or fewer come back unchanged and without the prefix. GenerateMSH pads to five digits
        /// first, so from there the dot branch always runs: '12345' with prefix 'P' gives
        /// 'P123.45'.
        /// </summary>
        protected static string GetFormatMessageControlId(string strFormat1, string messageControlId)
        {
            if (messageControlId.Length > 3)
            {
                string num = messageControlId.Insert(3, ".");
                messageControlId = strFormat1 + num;
            }
            return messageControlId;
        }

        /// <summary>
        /// Joins child elements with '^'. Element and Sub Component children give their text, while
        /// Composite Element children go through SubComponent and are joined with '&amp;'. Other
        /// Type values leave an empty component. Children 'Doe' and 'Jane' give 'Doe^Jane'. Every
        /// child must be an element or the cast fails.
        /// </summary>
        public string CompositeElement(XmlNode node)
        {
            string s = "";
            string newcompon = "";
            XmlNodeList nodes2 = node.ChildNodes;

            for (int i = 0; i < nodes2.Count; i++)
            {
                String element = "";
                System.Xml.XmlElement xe = (System.Xml.XmlElement)nodes2[i];
                string attribute_Type = xe.GetAttribute("Type");
                if (attribute_Type == "Element" || attribute_Type == "Sub Component")
                {
                    element = Element(nodes2[i]);
                }
                else if (attribute_Type == "Composite Element")
                {
                    element += SubComponent(nodes2[i]);

                }

                if (i == nodes2.Count - 1)
                    s += element;

                else
                    s = s + element + "^";

            }

            return s + newcompon;
        }

        /// <summary>
        /// Current local time to the second in yyyyMMddHHmmss, always fourteen digits.
        /// </summary>
        protected static string GetDate()
        {
            return DateTime.Now.ToString("yyyyMMddHHmmss");
        }

        /// <summary>
        /// Writes every character of _segmentDelimiter, so a terminator of several characters would
        /// be written whole.
        /// </summary>
        protected void AppendSegmentDelimiter(StringBuilder sb)
        {
            for (int i = 0; i < _segmentDelimiter.Length; i++)
            {
                sb.Append(_segmentDelimiter[i]);
            }
        }

        /// <summary>
        /// The same pattern one level down: children are joined with '&amp;', and nested Composite
        /// Element children are rendered by repeatComponent with '~'.
        /// </summary>
        public string SubComponent(XmlNode node)
        {
            string s = "";
            XmlNodeList nodes2 = node.ChildNodes;

            for (int i = 0; i < nodes2.Count; i++)
            {
                String element = "";
                XmlElement xe = (XmlElement)nodes2[i];
                string attribute_Type = xe.GetAttribute("Type");
                if (attribute_Type == "Element" || attribute_Type == "Sub Component")
                {
                    element = Element(nodes2[i]);
                }
                else if (attribute_Type == "Composite Element")
                {
                    element += repeatComponent(nodes2[i]);
                }

                if (i == nodes2.Count - 1)
                    s += element;
                else
                    s = s + element + "&";

            }
            return s;
        }
        /// <summary>
        /// Joins children with '~'. A nested Composite Element goes back to CompositeElement, so
        /// the separators cycle '^', '&amp;', '~', '^' as nesting deepens, and the recursion stops
        /// only where the XML stops nesting.
        /// </summary>
        public string repeatComponent(XmlNode node)
        {
            string s = "";
            XmlNodeList nodes2 = node.ChildNodes;
            for (int i = 0; i < nodes2.Count; i++)
            {
                String element = "";
                System.Xml.XmlElement xe = (System.Xml.XmlElement)nodes2[i];
                string attribute_Type = xe.GetAttribute("Type");
                if (attribute_Type == "Element" || attribute_Type == "Sub Component")
                {
                    element = Element(nodes2[i]);
                }
                else if (attribute_Type == "Composite Element")
                {
                    element += CompositeElement(nodes2[i]);

                }
                if (i == nodes2.Count - 1)
                    s += element;
                else
                    s = s + element + "~";

            }
            return s;
        }
        //convert element to string
        public string Segment(XmlNode node)
        {
            string s = "";
            XmlNodeList nodes2 = node.ChildNodes;
            for (int i = 0; i < nodes2.Count; i++)
            {
                String element = "";
                // Every child of a segment must be an element; a text or comment node here would
                // fail this cast.
                string attribute_Type = ((System.Xml.XmlElement)nodes2[i]).GetAttribute("Type");
                if (attribute_Type == "Element")
                {
                    element = Element(nodes2[i]);
                }
                else if (attribute_Type == "Composite Element")
                {
                    element = (CompositeElement(nodes2[i]));
                }
                else if (attribute_Type == "Repeater Element")
                {
                    element = (repeatComponent(nodes2[i]));
                }
                // A separator follows every field except the last, so trailing empty fields still
                // produce their '|' characters.
                if (i == nodes2.Count - 1)
                    s += element;
                else
                    s = s + element + "|";
            }
            return s;
        }
    }
}
