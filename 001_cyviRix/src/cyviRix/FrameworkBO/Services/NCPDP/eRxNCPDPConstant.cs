/*
 * Holds the fixed names and values shared by the NCPDP e-prescribing code: table and
 * stored-procedure names, message type names, XML element and attribute tags, regular expressions
 * that pull version or domain markers out of raw message XML, and assembly-qualified names of
 * version-specific inbound message classes. The class has no methods and no state apart from the
 * integration partner list, so there is no call order to keep. Every other member is a const,
 * which the compiler copies into each caller, so changing a value means rebuilding the code that
 * uses it. Some groups must stay in step: each regex group-name constant must match the group
 * named inside its pattern.
 */
using System;
using System.Collections.Generic;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Services.NCPDP
{
    /// <summary>
    /// This class defines the constants specific to the NCPDP format
    /// </summary>
    public static class eRxNCPDPConstant
    {
        #region Share Constant 

        #region Pharmacy Outbound
        /// <summary>
        /// Contains the base case for the base Medavant pharmacy (used in pharmacy outbound)
        /// </summary>
        public const string _STR_MEDAVANT_PHARMACY_GUID_BASE = "00000000-0000-0000-0001-000000000000";
                
        /// <summary>
        /// Contains the table name  for eRxEligibilityOutbound
        /// </summary>
        public const string _eRxEligibilityOutbound_TableName = "eRxEligibilityOutbound";

        /// <summary>
        /// Contains the table name  for eRxMedicationHistoryOutbound
        /// </summary>
        public const string _eRxMedicationHistoryOutbound_TableName = "eRxMedicationHistoryOutbound";

        /// <summary>
        /// Contains the table name  for eRxPRVBRDOutbound
        /// </summary>
        public const string _eRxPRVBRDOutbound_TableName = "eRxPRVBRDOutbound";

        /// <summary>
        /// Contains the table name  for eRxOutbound
        /// </summary>
        public const string _eRxOutbound_TableName = "eRxOutbound";
        
        /// <summary>
        /// Contains the table name  for RelVisitMedication
        /// </summary>
        public const string _RelVisitMedication_TableName = "RelVisitMedication";
        
        /// <summary>
        /// Contains the table name  for RelPatientMedication
        /// </summary>
        public const string _RelPatientMedication_TableName = "RelPatientMedication";

        /// <summary>
        /// Contains the table name  for MessageERxRefillRequest
        /// </summary>
        public const string _MessageERxRefillRequest_TableName = "MessageERxRefillRequest";

        /// <summary>
        /// Contains the table name  for Message
        /// </summary>
        public const string _Message_TableName = "Message";

        /// <summary>
        /// Contains the table name  for eRxMedicationHistory
        /// </summary>
        public const string _eRxMedicationHistory_TableName = "eRxMedicationHistory";

        #endregion Pharmacy Outbound

        #region Event Constant
        /// <summary>
        /// Contains the max retry for the eventProcess
        /// </summary>
        public const int _MaxRetry = 4;

        /// <summary>
        /// Contains the max time out for the  eventProcess
        /// </summary>
        public const int _MaxTimeout = 3636;
        #endregion Event Constant

        #region General Constant

        /// <summary>
        /// Version 8.1
        /// </summary>
        public const string NCPDPVersion_V8_1 = "8.1";
       
        /// <summary>
        /// Version 10.6
        /// </summary>
        public const string NCPDPVersion_V10_6 = "10.6";

        /// <summary>
        /// 10.6
        /// </summary>
        public const string HighestVersionSupported = "10.6";
        
        #endregion General Constant

        #region MessageType

        /// <summary>
        /// Error message
        /// </summary>
        public const string Error_Message = "Error";

        /// <summary>
        /// Refill Request message
        /// </summary>
        public const string RefillRequest_Message = "RefillRequest";

        /// <summary>
        /// Status message
        /// </summary>
        public const string Status_Message = "Status";

        /// <summary>
        /// Verify message
        /// </summary>
        public const string Verify_Message = "Verify";

        /// <summary>
        /// Delete Response Message
        /// </summary>
        public const string CancelRxResponse_Message = "CancelRxResponse";

        /// <summary>
        /// rxChange Request Message
        /// </summary>
        public const string RxChangeRequest_Message = "RxChangeRequest";

        /// <summary>
        /// rxFill message
        /// </summary>
        public const string RxFill_Message = "RxFill";

        /// <summary>
        /// Renew previously eRXd Medication
        /// </summary>
        public const string RxRenewalRequest_Message = "RxRenewalRequest";

        /// <summary>
        /// Retrieve patient's Medication History
        /// </summary>
        public const string RxHistoryRequest_Message = "RxHistoryRequest";

        /// <summary>
        /// Medication History Response
        /// </summary>
        public const string RxHistoryResponse_Message = "RxHistoryResponse";

        #endregion MessageType

        #region XmlElementTags

        #region Formulary

        /// <summary>
        /// Stored procedure to load patient formulary mapping into local table
        /// </summary>
        public const string _loadPatientFormulary_SP = "LoadeRxPatientFormulary";

        /// <summary>
        /// Input parameter for stored procedure to load patient formulary mapping
        /// </summary>
        public const string _loadFormulary_XMLDataParameter = "@XMLData";
                
        /// <summary>
        /// Input parameter for stored procedure to load patient formulary mapping
        /// </summary>
        public const string _responseCodeParameter = "@responseCode";

        /// <summary>
        /// Stored procedure to load formulary mapping into local table
        /// </summary>
        public const string _loadFormulary_SP = "LoadeRxFormulary_V10 ";

        #endregion Formulary

        #region Description Download

        /// <summary>
        /// update provider last download date
        /// </summary>
        public const string _UpdatePharmacyDirectoryDownloadSetting_SP = "UpdateeRxPharmacyDirectoryDownloadSetting";

        #endregion Description Download

        #region Common Parameter Tags

        /// <summary>
        /// Export format names. Each value includes the .eRxService suffix, so it only matches
        /// names written with that suffix.
        /// </summary>
        public const string _interfaceExport_RXBenefitRequestFormat = "RXBenefitRequest.eRxService";
        public const string _interfaceExport_lanleRiationHistoryRequestFormat = "lanleRiationHistoryRequest.eRxService";
        /// <summary>
        /// Both routing constants hold the same string, so code keyed by the layout name and code
        /// keyed by the transmission type resolve to the same value.
        /// </summary>
        public const string _InboundMessageRoutingExportXMLLayout = "InboundMessageRoutingRegistrationRequest.eRxService";
        public const string _InboundMessageRoutingTransmissionType = "InboundMessageRoutingRegistrationRequest.eRxService";

        /// <summary>
        /// Text to be shown when the transaction failied to be processed due a duplicated request within the lockdown period
        /// </summary>        
        public const string _duplicatedRXBenefitRequest_WithinLockdownPeriod = "A RX Benefit request for this patient appointment has already been processed. Only one request per patient appointment can be processed in a ";
        /// <summary>
        /// Like the within-lockdown text above, this string ends with a trailing space and no full
        /// stop. It is a sentence prefix, and a complete message needs the period text appended
        /// after it.
        /// </summary>
        public const string _duplicatedRXBenefitRequest_OutsideLockdownPeriod = "This RX Benefit request cannot be processed because requests may only be made within ";
        /// <summary>
        /// The leading space lets this be concatenated straight after a date-only string with no
        /// separator, giving a date followed by 12:00 PM.
        /// </summary>
        public const string _startTime = " 12:00 PM";

        #endregion Common Parameter Tags

        #region namespace ssm

        /// <summary>
        /// Default URL for the prefix ssm
        /// </summary>
        public const string defaultNameSpaceURL = "http://www.surescripts.com/messaging";

        /// <summary>
        /// Prefix used for NameSpace
        /// </summary>
        public const string _NameSpaceURLPrefix = "ssm";

        /// <summary>
        /// Messages Attribute Tags
        /// </summary>
        public const string _responseCodeAttributeTag = "responseCode";
        /// <summary>
        /// Attribute names for the ssm namespace section. Attribute lookups by name are
        /// case-sensitive in XML, so the camel-case spelling must match the incoming documents
        /// exactly.
        /// </summary>
        public const string _previousRequestIDAttributeTag = "previousRequestID";

        #endregion namespace ssm

        #region FormularyRequest XML Element Tags

        /// <summary>
        /// Root element of a formulary request. The tags that follow name its compressed payload
        /// and the attributes describing transfer mode, payor, list type and last download date.
        /// </summary>
        public const string _FormularyRequestElementTag = "FormularyRequest";

        public const string _CompressedDataElementTag = "CompressedData";

        public const string _TransferModeAttributeTag = "TransferMode";

        public const string _PayorIDAttributeTag = "PayorID";

        public const string _ListTypeAttributeTag = "ListType";

        public const string _ListTypeIDAttributeTag = "ListTypeID";

        /// <summary>
        /// LastDownloadedDate pairs with the download-setting stored procedure above, which records
        /// when a download was last taken.
        /// </summary>
        public const string _LastDownloadedDateAttributeTag = "LastDownloadedDate";
        #endregion FormularyRequest XML Element Tags

        #region DirectoryDownloadResponse XML Element Tags

        /// <summary>
        /// Numeric limits grouped with the directory download response tags. They are plain ints
        /// with no unit given here.
        /// </summary>
        public const int MaxByteToRead = 4096;

        public const int MaxZipEntry = 256;

        /// <summary>
        /// Root and child elements of a directory download response. Prescriber and Organization
        /// records sit under the root, and organizations carry a ParentOrganizationID attribute.
        /// </summary>
        public const string _DirectoryDownloadResponseElementTag = "DirectoryDownloadResponse";

        public const string _PrescriberElementTag = "Prescriber";

        public const string _OrganizationElementTag = "Organization";

        public const string _ParentOrganizationIDAttributeTag = "ParentOrganizationID";
        #endregion DirectoryDownloadResponse XML Element Tags

        #region General Identify Tag

        /// <summary>
        /// eRxService log 
        /// </summary>
        public const string _eRxServiceLogName = "eRxService";

        /// <summary>
        /// NCPDP Regular Expression 10.6 for the Version and name space
        /// </summary>
        public const string NCPDPRegEx_V10_6 = @"(?=)xmlns=""(?<xmlns>.*?)""";
        /// <summary>
        /// Must equal the group name written inside NCPDPRegEx_V10_6, (?&lt;xmlns&gt;...), or
        /// reading the group by this name finds no capture. For xmlns="abc" the lazy .*? stops at
        /// the first closing quote, so the group holds abc.
        /// </summary>
        public const string NCPDPRegEx_xmlns_GroupName = "xmlns";
        /// <summary>
        /// Assembly-qualified type name: the text before the comma is the full type name and the
        /// text after it is the assembly. Resolving it needs that assembly loadable at run time,
        /// and a mismatch surfaces only when the string is resolved, never at compile time.
        /// </summary>
        public const string NCPDP_InboundMessageXML_AQN_V10_6 = @"cyviRix.Framework.eRxNorsavia.eRxInboundMessageXML_V10R6, eRxNorsavia";
        /// <summary>
        /// The unversioned inbound class name, in the same "type, assembly" form as the 10.6 name
        /// above.
        /// </summary>
        public const string NCPDP_InboundMessageXML_AQN = @"cyviRix.Framework.eRxNorsavia.eRxInboundMessageXML, eRxNorsavia";

        /// <summary>
        /// NCPDP Regular Expression 2018071 for the Version and name space
        /// </summary>
        public const string NCPDPRegEx_V2018071 = @"(?=)noNamespaceSchemaLocation=""(?<noNamespaceSchemaLocation>.*?)""";
        /// <summary>
        /// Must equal the named group in NCPDPRegEx_V2018071. For
        /// noNamespaceSchemaLocation="transport.xsd" the group captures transport.xsd, which equals
        /// NCPDP_NamespaceSchema_V2018071.
        /// </summary>
        public const string NCPDPRegEx_noNamespaceSchemaLocation_GroupName = "noNamespaceSchemaLocation";
        /// <summary>
        /// Same value as NamespaceSchemaAttributeTag further down. Both hold the schema file name,
        /// so a change to one is not seen through the other.
        /// </summary>
        public const string NCPDP_NamespaceSchema_V2018071 = @"transport.xsd";
        /// <summary>
        /// Version markers kept as strings, so they are compared as text rather than as numbers.
        /// </summary>
        public const string NCPDP_V2018071 = "2018071";
        public const string NCPDP_V20170715 = "20170715";
        /// <summary>
        /// Same value as the TransactionDomain constant below, and the value
        /// NCPDPRegEx_V6R1_TransactionDomain is expected to capture for script messages.
        /// </summary>
        public const string NCPDP_TransactionDomain_SCRIPT = "SCRIPT";
        /// <summary>
        /// Resolved like the other assembly-qualified names. The constant's suffix and the class
        /// name's suffix are different strings, so search for the value, not the name, when tracing
        /// this class.
        /// </summary>
        public const string NCPDP_InboundMessageXML_AQN_V20180716 = @"cyviRix.Framework.eRxNorsavia.eRxInboundMessageXML_V2018071, eRxNorsavia";

        /// <summary>
        /// Transport End
        /// </summary>
        public const string DatatypesVersionAttributeTag = "DatatypesVersion";
        /// <summary>
        /// Version attribute names on the transport message. TransactionDomainAttributeTag is the
        /// same attribute the V6R1 regex reads from raw XML.
        /// </summary>
        public const string TransportVersionAttributeTag = "TransportVersion";
        public const string TransactionDomainAttributeTag = "TransactionDomain";
        /// <summary>
        /// Holds the domain value itself, not an attribute name. It matches
        /// NCPDP_TransactionDomain_SCRIPT.
        /// </summary>
        public const string TransactionDomain = "SCRIPT";
        public const string TransactionVersionAttributeTag = "TransactionVersion";
        public const string StructuresVersionAttributeTag = "StructuresVersion";
        public const string ECLVersionAttributeTag   = "ECLVersion";

        /// <summary>
        /// Message root element with its schema-location attribute. NamespaceSchemaAttributeTag
        /// holds a file name, transport.xsd, despite the AttributeTag suffix.
        /// </summary>
        public const string MessageElementTag = "Message";
        public const string noNamespaceSchemaLocationAttributeTag = "noNamespaceSchemaLocation";
        public const string NamespaceSchemaAttributeTag = "transport.xsd";
       
        /// <summary>
        /// Header children. QualifierAttributeTag names the attribute that carries the ID qualifier
        /// on To and From elements.
        /// </summary>
        public const string HeaderElementTag = "Header";
        public const string ToElementTag = "To";
        public const string FromElementTag = "From";
        public const string MessageIDElementTag = "MessageID";
        public const string RelatesToMessageIDElementTag = "RelatesToMessageID";
        public const string SentTimeElementTag = "SentTime";
        public const string RxReferenceNumberElementTag = "RxReferenceNumber";
        public const string PrescriberOrderNumberElementTag = "PrescriberOrderNumber";
        public const string QualifierAttributeTag = "Qualifier";


        /// <summary>
        /// Body element that wraps the transaction-specific content under Message, after Header.
        /// </summary>
        public const string BodyElementTag = "Body";

        /// <summary>
        /// Response and its outcomes. Approved and Denied are sibling choices, and Denied carries
        /// DenialReason and ReasonCode.
        /// </summary>
        public const string ResponseElementTag = "Response";
        public const string ApprovedElementTag = "Approved";
        public const string DeniedElementTag = "Denied";
        public const string NoteElementTag = "Note";
        public const string ResponseSegmentElementTag = "ResponseSegment";
        public const string ReferenceNumberElementTag = "ReferenceNumber";
        public const string DenialReasonElementTag = "DenialReason";
        public const string ReasonCodeElementTag = "ReasonCode";

        /// <summary>
        /// Carries the .eRxService suffix like the export format names above, unlike the plain
        /// element tags around it.
        /// </summary>
        public const string RxChangeRequest_eRxServiceElementTag = "RxChangeRequest.eRxService";
        public const string EDIFACTMessageElementTag = "EDIFACTMessage";
        /// <summary>
        /// Patient demographic tags. LastName, FirstName, MiddleName, Suffix and Prefix share
        /// values with the underscore-prefixed directory tags further down, but are separate
        /// constants.
        /// </summary>
        public const string PatientElementTag = "Patient";
        public const string HumanPatientElementTag = "HumanPatient";
        public const string NameElementTag = "Name";
        public const string LastNameElementTag = "LastName";
        public const string FirstNameElementTag = "FirstName";
        public const string MiddleNameElementTag = "MiddleName";
        public const string SuffixElementTag = "Suffix";
        public const string PrefixElementTag = "Prefix";
        public const string DateOfBirthElementTag = "DateOfBirth";
        public const string DateElementTag = "Date";
        public const string GenderElementTag = "Gender";
        public const string IdentificationElementTag = "Identification";
        public const string SocialSecurityElementTag = "SocialSecurity";
        public const string MedicationPrescribedElementTag = "MedicationPrescribed";
        public const string RxChangeMessageElementTag = "RxChangeMessage";
        /// <summary>
        /// Composite format string: {0} is placed as raw child content before EDIFACTMessage, and
        /// {1} lands inside the self-closing tag, so it must be attribute text. For example,
        /// {0}="&lt;Patient/&gt;" and {1}="a=\"1\"" give
        /// &lt;MessageDataXML&gt;&lt;RxChangeMessage&gt;&lt;Patient/&gt;&lt;EDIFACTMessage a="1"
        /// /&gt;&lt;/RxChangeMessage&gt;&lt;/MessageDataXML&gt;. Literal braces in either argument
        /// are fine, but braces in this template would need doubling.
        /// </summary>
        public const string RxChangeRequet_FMT = "<MessageDataXML><RxChangeMessage>{0}<EDIFACTMessage {1} /></RxChangeMessage></MessageDataXML>";
        /// <summary>
        /// Same value as _NameSpaceURLPrefix. The two constants are independent, so changing one
        /// leaves the other as it is.
        /// </summary>
        public const string namespacePrefix = "ssm";

        /// <summary>
        /// Column name strings; the Column suffix separates them from the XML tag constants.
        /// </summary>
        public const string SendResponseColumn = "SendResponse";
        public const string SuccessfulColumn = "Successful";
        public const string OrderNumberColumn = "OrderNumber";
        /// <summary>
        /// main data xml
        /// </summary>
        public const string DataXMLColumn = "DataXML";

        /// <summary>
        /// Messae Element Attribute Tags
        /// </summary>
        public const string Message_version = "version";
        /// <summary>
        /// Paired with Message_version as the two attribute names on the Message element.
        /// </summary>
        public const string Message_release = "release";

        /// <summary>
        /// Value = "MessageDataXML"
        /// </summary>
        public const string MessageDataXMLColumn = "MessageDataXML";

        /// <summary>
        /// Element name used for search criteria. It is kept in the same region as the message
        /// tags.
        /// </summary>
        public const string _SearchByElementTag = "SearchBy";
        #endregion General Identify Tag

        #region Directory Application Level

        /// <summary>
        /// 10240 is 10 × 1024.
        /// </summary>
        public const int BUFFER_SIZE = 10240;

        /// <summary>
        /// 1,800,000 / 60,000 = 30, which matches the 30 minutes given beside it when the value is
        /// read as milliseconds.
        /// </summary>
        public const int MAX_TIMEOUT = 1800000; // set TimeOut = ful 30 min

        #endregion Directory Application Level

        #region XmlElementTags
        #region Common

        /// <summary>
        /// The major and minor version tags hold values that, for V6.1.0, are 6 and 1 (see
        /// exportMajorVersion_V6R1 and exportMinorVersion_V6R1).
        /// </summary>
        public const string _exportMajorVersionTag = "exportMajorVersion";

        public const string _exportMinorVersionTag = "exportMinorVersion";

        public const string _OrganizationIDTag = "OrganizationID";

        public const string _OrganizationNameTag = "OrganizationName";

        /// <summary>
        /// Address and contact tags shared by organization and prescriber directory records.
        /// </summary>
        public const string _AddressLine1Tag = "AddressLine1";

        public const string _AddressLine2Tag = "AddressLine2";

        public const string _CityTag = "City";

        public const string _StateProvinceTag = "StateProvince";

        public const string _PostalCodeTag = "PostalCode";

        public const string _CountryCodeTag = "CountryCode";

        public const string _PrimaryTelephoneTag = "PrimaryTelephone";

        /// <summary>
        /// Phones is the container and Phone the repeated child, with PhoneNumber and PhoneType
        /// inside each entry.
        /// </summary>
        public const string _PhonesTag = "Phones";

        public const string _PhoneTag = "Phone";

        public const string _PhoneNumberTag = "PhoneNumber";

        public const string _FaxTag = "Fax";

        public const string _ElectronicMailTag = "ElectronicMail";

        public const string _AlternatePhoneNumbersTag = "AlternatePhoneNumbers";

        public const string _PhoneTypeTag = "PhoneType";

        /// <summary>
        /// ActiveStartTime and ActiveEndTime bound the period a directory record is active.
        /// </summary>
        public const string _ActiveStartTimeTag = "ActiveStartTime";

        public const string _ActiveEndTimeTag = "ActiveEndTime";

        public const string _ServiceLevelTag = "ServiceLevel";

        public const string _LastModifiedDateTag = "LastModifiedDate";

        /// <summary>
        /// Change marker on a directory record, next to LastModifiedDate.
        /// </summary>
        public const string _RecordChangeTag = "RecordChange";

        #endregion Common

        #region ApplicationLevelTags

        /// <summary>
        /// Identifier tags at application level.
        /// </summary>
        public const string _NPITag = "NPI";

        public const string _DirectorySpecialtyNameTag = "DirectorySpecialtyName";

        public const string _DirectAddressTag = "DirectAddress";
        #endregion 

        #region OrganizationLevelTags

        /// <summary>
        /// Organization-level tags. ParentOrganizationIDTag has the same value as
        /// _ParentOrganizationIDAttributeTag above.
        /// </summary>
        public const string _OrganizationTypeTag = "OrganizationType";

        public const string _ParentOrganizationIDTag = "ParentOrganizationID";

        #endregion OrganizationLevelTags

        #region PrescriberLevelTags

        /// <summary>
        /// Prescriber identifier and name tags. Several share values with the unprefixed patient
        /// name tags, so a search by value finds both groups.
        /// </summary>
        public const string _SPITag = "SPI";

        public const string _DEANumberTag = "DEANumber";

        public const string _StateLicenseNumberTag = "StateLicenseNumber";

        public const string _SpecialtyTag = "Specialty";

        public const string _PrefixTag = "Prefix";

        public const string _LastNameTag = "LastName";

        public const string _FirstNameTag = "FirstName";

        public const string _MiddleNameTag = "MiddleName";

        public const string _SuffixTag = "Suffix";

        public const string _BusinessNameTag = "BusinessName";

        public const string _MedicareNumberTag = "MedicareNumber";

        public const string _MedicaidNumberTag = "MedicaidNumber";

        public const string _UPINTag = "UPIN";

        public const string _MutuallyDefinedTag = "MutuallyDefined";

        public const string _Data2000WaiverIDTag = "Data2000WaiverID";

        public const string _StateControlSubstanceNumberTag = "StateControlSubstanceNumber";

        public const string _CertificateToPrescribeTag = "CertificateToPrescribe";


        /// <summary>
        /// Further prescriber identifiers, kept in the same group as the other prescriber-level
        /// tags.
        /// </summary>
        public const string _HINTag = "HIN";

        public const string _REMSHealthcareProviderEnrollmentIDTag = "REMSHealthcareProviderEnrollmentID";
        #endregion PrescriberLevelTags

        #region ServiceLevelTags

        /// <summary>
        /// Single service tag for the service-level group.
        /// </summary>
        public const string _ServiceTag = "Service";
        #endregion ServiceLevelTags

        #region ePrescribeTags

        /// <summary>
        /// ePrescribe element and the BitValue tag that sits alongside it.
        /// </summary>
        public const string _ePrescribeTag = "ePrescribe";

        public const string _BitValueTag = "BitValue";
        #endregion ePrescribeTags

        #endregion

        #region v6.1 

        /// <summary>
        /// Same resolution rule as the other assembly-qualified names. A rename of the V6R1 class
        /// or of the eRxNorsavia assembly only shows up when this string is resolved.
        /// </summary>
        public const string NCPDP_InboundMessageXML_AQN_V6R1 = @"cyviRix.Framework.eRxNorsavia.eRxInboundMessageXML_V6R1, eRxNorsavia";
        /// <summary>
        /// For TransactionDomain="SCRIPT" the lazy group stops at the next quote and captures
        /// SCRIPT. The group name must match NCPDPRegEx_TransactionDomain_GroupName.
        /// </summary>
        public const string NCPDPRegEx_V6R1_TransactionDomain = @"(?=)TransactionDomain=""(?<TransactionDomain>.*?)""";
        public const string NCPDPRegEx_TransactionDomain_GroupName = "TransactionDomain";
        
        /// <summary>
        /// Column names used with V6.1 outbound requests: the request, the foreign object, the
        /// request id and the patient or visit medication uids.
        /// </summary>
        public const string eRxRequestColumn = "eRxRequest";             
        public const string ForeignObjectUidColumn = "ForeignObjectUid";
        public const string RequestIdColumn = "RequestId";
        public const string RelPatientMedicationUidColumn = "RelPatientMedicationUid";            
        public const string RelVisitMedicationUidColumn = "RelVisitMedicationUid";

        /// <summary>
        /// Verify, status and error tags. VerifyElementTag and ErrorElementTag hold the same
        /// strings as Verify_Message and Error_Message.
        /// </summary>
        public const string VerifyElementTag = "Verify";
        public const string VerifyStatusElementTag = "VerifyStatus";
        public const string ErrorElementTag = "Error";
        public const string StatusElementTag = "Status";
        /// <summary>
        /// Holds the word Outbound only, unlike the full outbound table names at the top of the
        /// class.
        /// </summary>
        public const string OutboundTable = "Outbound";
        public const string ParsedContentElementTag = "ParsedContent";

        /// <summary>
        /// Return Data begin here
        /// </summary>
        public const string _moreDataAvailable = "MORE HISTORY AVAILABLE";        
        /// <summary>
        /// Verbatim strings with no escape sequences, so they equal the plain literals.
        /// </summary>
        public const string MessageRequestCodeElementTag = @"MessageRequestCode";
        public const string MessageRequestSubCodeElementTag = @"MessageRequestSubCode";         
       
        /// <summary>
        /// Short qualifier values. Several differ from the constant's name (NPI holds HPI,
        /// StateLicense holds 0B), so compare against the value, not the name.
        /// </summary>
        public const string SPI = "SPI";
        public const string CertificateToPrescribe = "CTP";
        public const string StateLicense = "0B";
        public const string SocialSecurityTag = "SY";
        public const string NPI = "HPI";
        public const string DEA = "DEA";
        #endregion
        #endregion XmlElementTags

        /// <summary>
        /// The export Major Version for V6.1.0 is '6'
        /// </summary>
        public const int exportMajorVersion_V6R1 = 6;

        /// <summary>
        /// The export Minor Version for V6.1.0 is '1'
        /// </summary>
        public const int exportMinorVersion_V6R1 = 1; 

        #region Service Integration Partner list
        /// <summary>
        /// Unlike the consts, this static field is built once when the class is first used. It
        /// holds the two Guids taken from SystemGuid, which is why the file imports
        /// cyviRix.Prm.BusinessObject. A Contains check on it scans both entries in order.
        /// </summary>
        public static List<Guid> _eRxServiceIntegrationPartners = new List<Guid>
        {
            SystemGuid.ListIntegrationPartnerSurescriptseRxServiceUid,
            SystemGuid.ListIntegrationPartnerSurescriptsDirectMessageUid
        }; 
        #endregion Service Integration Partner list
        #endregion Share Constant
    }
}    
