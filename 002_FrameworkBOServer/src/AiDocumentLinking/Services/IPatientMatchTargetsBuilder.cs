/*
 * Declares a fluent builder in which each With method takes a string and returns the builder for
 * chaining, and Build yields a PatientMatchTargets; the birth date is also passed as a string.
 */
using PatientMatchTargets = cyviRix.FrameworkBO.PatientMatchTargets;
namespace FrameworkBO.Server.AiDocumentLinking.Services
{
	public interface IPatientMatchTargetsBuilder
	{
		IPatientMatchTargetsBuilder WithMedicalRecordNumber(string medicalRecordNumber);
		IPatientMatchTargetsBuilder WithBirthDate(string birthDate);
		IPatientMatchTargetsBuilder WithLastName(string lastName);
		IPatientMatchTargetsBuilder WithFirstName(string firstName);
		PatientMatchTargets Build();
	}
}
