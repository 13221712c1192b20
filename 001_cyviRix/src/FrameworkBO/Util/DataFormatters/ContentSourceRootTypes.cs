/*
 * Lists root object kinds for content sources; unlike RootContentType, its members have no
 * explicit values.
 */
namespace FrameworkBO.Util.DataFormatters;

public enum ContentSourceRootTypes
{
	PatientCarePlan,
	Visit,
	Provider,
	Patient,
	PatientPregnancyCase,
	PatientMedication,
	AccountResponsibleParty,
	PatientCase,
	Statement,
	AssessmentForm,
	PatientResults,
	VisitProcedure,
	Attachment,
	Message,
	Appointment,
	StatementDetail

}
