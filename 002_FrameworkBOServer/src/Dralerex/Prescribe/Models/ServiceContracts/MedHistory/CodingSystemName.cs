namespace Dralerex.Prescribe.Models.ServiceContracts.MedHistory
{
	/// <summary>
	/// Name of the Coding System to which the values of the Coding System OID refer.
	/// </summary>
	public enum CodingSystemName
	{
		/// <summary>
		/// OID is not registered on http://www.hl7.org/oid/
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// Logical Observation Identifiers Names and Codes
		/// </summary>
		[Dralerex.Prescribe.Models.Attributes.Oid("LN", "LOINC", "2.16.840.1.113883.6.1")]
		LOINC = 1,

		/// <summary>
		/// Healthcare Common Procedure Code System
		/// </summary>
		HCPCS = 2,

		/// <summary>
		/// Current Procedural Terminology 4th Edition
		/// </summary>
		[Dralerex.Prescribe.Models.Attributes.Oid("C4", "CPT-4", "2.16.840.1.113883.6.12")]
		CPT = 3,

		/// <summary>
		/// CDC Public Health Information Network
		/// </summary>
		CDCPHINVS = 4,

		/// <summary>
		/// Centers for Disease Control and Prevention (CDC) Race and Ethnicity Code Set
		/// </summary>
		CDCREC = 5,

		/// <summary>
		/// Code on Dental Procedures and Nomenclature
		/// </summary>
		CDT = 6,

		/// <summary>
		/// Vaccine Administered
		/// </summary>
		CVX = 7,

		/// <summary>
		/// ICD-10-CM
		/// </summary>
		[Dralerex.Prescribe.Models.Attributes.Oid("I10", "ICD-10", "2.16.840.1.113883.6.3")]
		ICD10 = 8,

		/// <summary>
		/// ICD-10-CM Procedure Codes
		/// </summary>
		I10C = 9,

		/// <summary>
		/// ICD 9
		/// </summary>
		[Dralerex.Prescribe.Models.Attributes.Oid("I9", "ICD9", "2.16.840.1.113883.6.42")]
		ICD9 = 10,

		/// <summary>
		/// ICD-9-CM(3) Procedure Coding System
		/// </summary>
		I9C = 11,

		/// <summary>
		/// MVX has no summary; values are explicit, so new systems must take fresh numbers after
		/// 48.
		/// </summary>
		MVX = 12,

		/// <summary>
		/// National Drug Codes
		/// </summary>
		NDC = 13,

		/// <summary>
		/// RxNorm
		/// </summary>
		RXNORM = 14,

		/// <summary>
		/// Administrative Sex
		/// </summary>
		[Dralerex.Prescribe.Models.Attributes.Oid("SEX", "AdministrativeSex", "2.16.840.1.113883.18.2")]
		AdministrativeSex = 15,

		/// <summary>
		/// Standardized Nomenclature of Medicine
		/// </summary>
		SNM = 16,

		/// <summary>
		/// Systematized Medical Nomenclature for Medicine-Clinical Terms
		/// </summary>
		[Dralerex.Prescribe.Models.Attributes.Oid("SCT", "SNOMED-CT", "2.16.840.1.113883.6.96")]
		SNOMED = 17,

		/// <summary>
		/// Standard Occupational Procedure
		/// </summary>
		SOP = 18,

		/// <summary>
		/// The Unified Code for Units of Measure
		/// </summary>
		UCUM = 19,

		/// <summary>
		/// Unique Ingredient identifier
		/// </summary>
		[Dralerex.Prescribe.Models.Attributes.Oid("UI", "UNII", "2.16.840.1.113883.4.9")]
		UNII = 20,

		/// <summary>
		/// National Drug File - Reference Terminology
		/// </summary>
		[Dralerex.Prescribe.Models.Attributes.Oid("NDFRT", "NDF-RT", "2.16.840.1.113883.3.26.1.5")]
		NDFRT = 21,

		/// <summary>
		/// Iso 639-1
		/// </summary>
		Iso6391 = 22,

		/// <summary>
		/// Iso 639-2
		/// </summary>
		Iso6392 = 23,

		/// <summary>
		/// Veteran Military Status
		/// </summary>
		HL70005 = 24,

		/// <summary>
		/// Race
		/// </summary>
		HL70002 = 25,

		/// <summary>
		/// Language
		/// </summary>
		HL70066 = 26,

		/// <summary>
		/// Ethnicity
		/// </summary>
		HL70189 = 27,

		/// <summary>
		/// DRALEREX Detail
		/// </summary>
		DralerexSynonymId = 28,

		/// <summary>
		/// DRALEREX Concept Detail
		/// </summary>
		DralerexConceptId = 29,

		/// <summary>
		/// DRALEREX Ethnicity
		/// </summary>
		DralerexEthnicGroupId = 30,

		/// <summary>
		/// DRALEREX Race
		/// </summary>
		DralerexRaceId = 31,

		/// <summary>
		/// DRALEREX Language
		/// </summary>
		DralerexLanguageId = 32,

		/// <summary>
		/// DRALEREX Alternate Description
		/// </summary>
		DralerexAlternateDescriptionId = 33,

		/// <summary>
		/// Marital Status
		/// </summary>
		HL70362 = 34,

		/// <summary>
		/// Centers for Disease Control GS1 Vaccine Information Statements
		/// </summary>
		cdcgs1vis = 35,

		/// <summary>
		/// National Council for Prescription Drug Programs
		/// </summary>
		NCPDP = 36,

		/// <summary>
		/// 900001
		/// </summary>
		FdbDispensableDrug = 37,

		/// <summary>
		/// 900002
		/// </summary>
		FdbGenericDispensableDrug = 38,

		/// <summary>
		/// 900003
		/// </summary>
		FdbIngredient = 39,

		/// <summary>
		/// 900004
		/// </summary>
		FdbNameDrug = 40,

		/// <summary>
		/// 900011
		/// </summary>
		FdbAllergenGroup = 41,

		/// <summary>
		/// 900012
		/// </summary>
		FdbClass = 42,

		/// <summary>
		/// 900013
		/// </summary>
		FdbRoutedDrug = 43,

		/// <summary>
		/// 900014
		/// </summary>
		FdbSig = 44,

		/// <summary>
		/// 900016
		/// </summary>
		FdbHierarchicalIngredient = 45,

		/// <summary>
		/// 900017
		/// </summary>
		FdbPackagedDrug = 46,

		/// <summary>
		/// 900018
		/// </summary>
		FdbDosageForm = 47,

		/// <summary>
		/// 900019
		/// </summary>
		FdbRoute = 48,
	}
}
