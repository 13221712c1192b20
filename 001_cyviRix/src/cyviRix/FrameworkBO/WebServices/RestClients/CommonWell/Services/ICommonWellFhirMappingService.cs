/*
 * Maps FHIR R4 data to older types: a whole bundle to an array of DocumentInfo, and one FHIR R4
 * document reference to the legacy DocumentReference.
 */
using FrameworkBO.WebServices.RestClients.CommonWell.JsonObjects;
using FrameworkBO.WebServices.RestClients.CommonWell.JsonPatientResponseObjects;

namespace cyviRix.FrameworkBO.WebServices.RestClients.CommonWell.Services
{
    public interface ICommonWellFhirMappingService
    {
        DocumentInfo[] MapFhirR4BundleToDocumentInfo(CommonWellFhirR4Bundle fhirR4Bundle);
        DocumentReference MapFhirR4ToLegacyDocumentReference(FhirR4DocumentReference fhirR4DocRef);
    }
}
