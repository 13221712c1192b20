/*
 * Groups patient, provider and organization data mappers as settable properties on one object.
 */
using FrameworkBO.Util.ClincalDocument.FieldMapping;

namespace FrameworkBO.Util.ClincalDocument.Interface;

public interface IDataMappers
{
	PatientDataMapper Patient { get; set; }
	ProviderDataMapper Provider { get; set; }
	OrganizationDataMapper Organization { get; set; }
}
