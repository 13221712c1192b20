/*
 * Holds string and integer constants for calls to a pharmacy and provider directory web service: a
 * log name, retry settings, service version labels, field values, and XML element and attribute
 * names. Being const, each value is compiled into the code that uses it, so code in other
 * assemblies must be rebuilt after a change.
 */
using System;

namespace FrameworkBO.Util.Surescripts;

public static class DirectoryServiceConstant
{
	//Logs
	public const string _eRxServiceLogName = "eRxService";

	//WS retry strategy
	public const Int32 _MaxRetry = 4;
	public const Int32 _MaxTimeout = 3636;


	//WS version numbers
	public const string _eRXWSVersion_V10 = "V10";
	/// <summary>
	/// The version labels are strings, so they sort as text; V10, V14, V20 and V24 still come out
	/// in numeric order only because each has two digits.
	/// </summary>
	public const string _eRXWSVersion_V14 = "V14";
	public const string _eRXWSVersion_V20 = "V20";
	public const string _eRXWSVersion_V24 = "V24";
	/// <summary>
	/// The formulary version label sits outside the V10 to V24 series above.
	/// </summary>
	public const string _eRXWSeRxFormularyVersion_V18 = "V18";


	//field value
	public const string _TransferMode_Queue = "Queue";
	/// <summary>
	/// A and AQ are different strings, so an equality check against A alone does not match AQ.
	/// </summary>
	public const string _responseCode_A = "A";
	public const string _responseCode_AQ = "AQ";


    // tags
    public const string _HeaderElementTag = "Header";
    /// <summary>
    /// XML names are case-sensitive, so these element names must match the service's casing
    /// exactly.
    /// </summary>
    public const string _BodyElementTag = "Body";
    public const string _PharmacyResponseElementTag = "PharmacyResponse";
    public const string _PharmacyElementTag = "Pharmacy";
    public const string _SearchByElementTag = "SearchBy";
    public const string _AreaCodesElementTag = "AreaCodes";
    public const string _AddressElementTag = "Address";
    public const string _PhoneElementTag = "Phone";
    public const string _AreaCodeElementTag = "AreaCode";

	//Xml tags - Attributes
	public const string _TransferModeAttributeTag = "TransferMode";
	/// <summary>
	/// These attribute names start in lowercase while the element names above start in uppercase;
	/// in XML the casing is part of the name.
	/// </summary>
	public const string _responseCodeAttributeTag = "responseCode";
	public const string _previousRequestIDAttributeTag = "previousRequestID";
    public const string _NCPDPIDAttributeTag = "NCPDPID";
    public const string _SpecialtyIDAttributeTag = "SpecialtyID";
    public const string _ZipCodeAttributeTag = "ZipCode";
    /// <summary>
    /// This holds the same text as _AreaCodeElementTag, so AreaCode is used both as an element name
    /// and as an attribute name.
    /// </summary>
    public const string _AreaCodeAttributeTag = "AreaCode";

    /// <summary>
    /// The value must keep exactly this spelling, the same as in the constant's name.
    /// </summary>
    public const string _lastPharmacySuccessfullDownloadDateAttributeTag =
		"lastPharmacySuccessfullDownloadDate";
    /// <summary>
    /// Named as a column rather than a tag, although it sits among the attribute names.
    /// </summary>
    public const string _SpecialtyCodesColumnName = "SpecialtyCodes";
    public const string _updateToLocalPharmacyListAttributeTag = "updateToLocalPharmacyList";
    /// <summary>
    /// This holds the same text as _BitValueTag at the end of the class.
    /// </summary>
    public const string _BitValueAttributeTag = "BitValue";
    public const string _ePrescribeAttributeTag = "ePrescribe";

    //Xml tags
	public const string _StoreNumberAttributeTag = "StoreNumber";
	/// <summary>
	/// The names from here on cover the fields of a directory record: organization, address,
	/// phones, active times, service, identifiers and the parts of a person's name.
	/// </summary>
	public const string _OrganizationNameAttributeTag = "OrganizationName";
	public const string _AddressLine1AttributeTag = "AddressLine1";
	public const string _AddressLine2AttributeTag = "AddressLine2";
	public const string _CityAttributeTag = "City";
	public const string _StateProvinceAttributeTag = "StateProvince";
	public const string _PostalCodeAttributeTag = "PostalCode";
	public const string _CountryCodeAttributeTag = "CountryCode";
	public const string _PrimaryTelephoneTag = "PrimaryTelephone";
	public const string _PhonesTag = "Phones";
	/// <summary>
	/// _PhoneTag has the same text as _PhoneElementTag, and _PhonesTag differs from it only by a
	/// trailing s.
	/// </summary>
	public const string _PhoneTag = "Phone";
	public const string _PhoneNumberTag = "PhoneNumber";
	public const string _FaxTag = "Fax";
	public const string _ElectronicMailTag = "ElectronicMail";
	public const string _AlternatePhoneNumbersTag = "AlternatePhoneNumbers";
	public const string _PhoneTypeTag = "PhoneType";
	public const string _ActiveStartTimeTag = "ActiveStartTime";
	public const string _ActiveEndTimeTag = "ActiveEndTime";
	public const string _ServiceLevelTag = "ServiceLevel";
	public const string _ServiceTag = "Service";
	public const string _LastModifiedDateTag = "LastModifiedDate";
	public const string _RecordChangeTag = "RecordChange";
	public const string _NPITag = "NPI";
	public const string _DirectorySpecialtyNameTag = "DirectorySpecialtyName";
	public const string _DirectAddressTag = "DirectAddress";
	public const string _OrganizationTypeTag = "OrganizationType";
	public const string _ParentOrganizationIDTag = "ParentOrganizationID";
	public const string _SPITag = "SPI";
	public const string _DEANumberTag = "DEANumber";
	public const string _StateLicenseNumberTag = "StateLicenseNumber";
	public const string _SpecialtyTag = "Specialty";
	public const string _PrefixTag = "Prefix";
	public const string _LastNameTag = "LastName";
	public const string _FirstNameTag = "FirstName";
	public const string _MiddleNameTag = "MiddleName";
	public const string _SuffixTag = "Suffix";
	public const string _PartnerAccountTag = "PartnerAccount";
	public const string _CrossStreetTag = "CrossStreet";
	/// <summary>
	/// This is a separate name from _NCPDPIDAttributeTag, used as an element tag rather than as an
	/// attribute.
	/// </summary>
	public const string _ReplaceNCPDPIDTag = "ReplaceNCPDPID";
	public const string _UPINTag = "UPIN";
	public const string _FacilityIDTag = "FacilityID";
	public const string _MedicareNumberTag = "MedicareNumber";
	public const string _MedicaidNumberTag = "MedicaidNumber";
	public const string _PayerIDTag = "PayerID";
	public const string _HINTag = "HIN";
	public const string _MutuallyDefinedTag = "MutuallyDefined";
	public const string _OrganizationIDTag = "OrganizationID";
	/// <summary>
	/// This repeats the text of _BitValueAttributeTag.
	/// </summary>
	public const string _BitValueTag = "BitValue";
}
