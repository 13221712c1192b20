/*
 * Numbers root content kinds with explicit int values; None is zero, which is also the enum's
 * default value.
 */
namespace FrameworkBO.Util.DataFormatters;

public enum RootContentType
{
	None = 0,

	Patient = 1,
	Visit = 2,
	Appointment = 3,

	Provider = 4,

	PatientCase = 5,
	AccountResponsibleParty = 6,

	PatientResults = 7,
	Attachment = 8,

	PatientPregnancyCase = 9,
	Message = 10
}
