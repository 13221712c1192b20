using System;

namespace Dralerex.Prescribe.Models.ServiceContracts.Directory
{
	/// <summary>
	/// Used as a parameter in the PrescriberGrant.
	/// </summary>
	[Flags]
	public enum SpecialtyType
	{
		/// <summary>
		/// The user is not a pharmacist or pharmacy tech
		/// </summary>
		None = 0x0,

		/// <summary>
		/// The user is a mail order pharmacist or pharmacy tech
		/// </summary>
		MailOrder = 0x1,

		/// <summary>
		/// The user is a fax pharmacist or pharmacy tech
		/// </summary>
		FaxPharmacySurescripts = 0x2,

		/// <summary>
		/// The user is a med reconciliation pharmacist or pharmacy tech
		/// </summary>
		MedReconciliation = 0x4,

		/// <summary>
		/// The user is a retail pharmacist or pharmacy tech
		/// </summary>
		Retail = 0x8,

		/// <summary>
		/// The user is a specialty pharmacist or pharmacy tech
		/// </summary>
		Specialty = 0x10,

		/// <summary>
		/// The user is a long term care pharmacist or pharmacy tech
		/// </summary>
		LongTermCare = 0x20,

		/// <summary>
		/// This user represents a 24-hour pharmacy
		/// </summary>
		TwentyFourHourStore = 0x40,

		/// <summary>
		/// The user is a doctor
		/// </summary>
		Doctor = 0x80,

		/// <summary>
		/// The user is a physician assistant
		/// </summary>
		PA = 0x100,

		/// <summary>
		/// The user is a nurse practitioner
		/// </summary>
		NP = 0x200,

		/// <summary>
		/// The user is a resident physician
		/// </summary>
		Resident = 0x400,

		/// <summary>
		/// The user is an in-store clinic
		/// </summary>
		InStoreClinic = 0x800,

		/// <summary>
		/// The user is a fax pharmacy that uses an alternate fax transmission service
		/// </summary>
		FaxPharmacyExternal = 0x2000,

		/// <summary>
		/// The user supports APIs for digitally signing prescriptions
		/// </summary>
		SupportsDigitalSignature = 0x4000,

		/// <summary>
		/// Compounding is 0x8000; 0x1000 is skipped and no member uses it.
		/// </summary>
		Compounding = 0x8000,

		/// <summary>
		/// The user is an in-house dispensary
		/// </summary>
		InHouseDispensing = 0x10000,
	}
}
