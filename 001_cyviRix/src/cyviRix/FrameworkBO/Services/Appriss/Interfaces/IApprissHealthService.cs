/*
 * Builds a request from location, patient, provider and state DTOs, returned as a string.
 */
using cyviRix.FrameworkBO.WebServices.RestClients.ApprissHealth.DTO;

namespace cyviRix.FrameworkBO.Services.Appriss.Interfaces
{
    public interface IApprissHealthService
    {
        string CreateNorsaviaRequest(LocationDTO location, PatientDTO patient, ProviderDTO provider, StatesDTO states);
    }
}
