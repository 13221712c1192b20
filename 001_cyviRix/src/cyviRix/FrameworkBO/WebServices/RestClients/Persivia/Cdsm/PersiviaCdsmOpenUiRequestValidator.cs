/*
 * Checks a PersiviaCdsmOpenUiRequest with FluentValidation, requiring the customer, session,
 * provider name and patient name and MRN fields to be non-empty. Three fields use Must with a
 * delegate instead of NotEmpty: the provider NPI, the patient date of birth and the patient
 * gender. Each delegate passes the value to a shared helper in the validator utilities, so those
 * rules live outside this class.
 */
using FluentValidation;
using cyviRix.FrameworkBO.WebServices.RestClients.Persivia.Cdsm.Models;
using cyviRix.FrameworkBO.Util.ValidatorUtils;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Persivia.Cdsm
{
	public class PersiviaCdsmOpenUiRequestValidator : AbstractValidator<PersiviaCdsmOpenUiRequest>
	{
		public PersiviaCdsmOpenUiRequestValidator()
		{
			// CustomerUuId is required
			RuleFor(x => x.CustomerUuId)
				.NotEmpty()
				.WithMessage("CustomerUuId is required");

			// SessionUuId is required
			RuleFor(x => x.SessionUuId)
				.NotEmpty()
				.WithMessage("SessionUuId is required");

			// ProviderNPI should be a string with a length of 10
			RuleFor(x => x.ProviderNPI)
				.Must(IsProviderNpiValid)
				.WithMessage("Provider NPI with a length of 10 is required");

			// ProviderFirstname is required
			RuleFor(x => x.ProviderFirstname)
				.NotEmpty()
				.WithMessage("Provider first name is required");
			// ProviderLastname is required
			RuleFor(x => x.ProviderLastname)
				.NotEmpty()
				.WithMessage("Provider last name is required");
			// PatientFirstname is required
			RuleFor(x => x.PatientFirstname)
				.NotEmpty()
				.WithMessage("Patient first name is required");
			// PatientLastname is required
			RuleFor(x => x.PatientLastname)
				.NotEmpty()
				.WithMessage("Patient last name is required");
			// PatientDob is required 
			RuleFor(x => x.PatientDob)
				.Must(IsDateFormatValid)
				.WithMessage("Patient DOB in yyyy-MM-DD format is required");
			// PatientMrn is required
			RuleFor(x => x.PatientMrn)
				.NotEmpty()
				.WithMessage("Patient MRN is required");
			// PatientGender is requires male/M female/F Other/O
			RuleFor(x => x.PatientGender)
				.Must(IsValidGender)
				.WithMessage("Patient gender Male/M or Female/F or Other/O is required");
		}
		/// <summary>
		/// Always asks the date helper to check against the fixed pattern "yyyy-MM-dd", so a value
		/// shaped like "1980-04-07" is the target form.
		/// </summary>
		private static bool IsDateFormatValid(string date)
		{
			return DateValidation.IsDateStringFormatValid(date, "yyyy-MM-dd");
		}
		/// <summary>
		/// Thin wrapper so Must can take a method group; the NPI rule itself lives in
		/// ProviderValidation.
		/// </summary>
		private static bool IsProviderNpiValid(string providerNpi)
		{
			return ProviderValidation.IsProviderNpiValid(providerNpi);
		}
		/// <summary>
		/// Thin wrapper; which gender spellings pass is decided by PersonValidation.IsValidGender.
		/// </summary>
		private static bool IsValidGender(string gender)
		{
			return PersonValidation.IsValidGender(gender);
		}
	}
}
