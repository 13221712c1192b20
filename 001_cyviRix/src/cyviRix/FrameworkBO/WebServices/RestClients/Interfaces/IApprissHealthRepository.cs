/*
 * One asynchronous request built from location, patient, provider and states DTOs, whose response
 * comes back as a string.
 */
using cyviRix.FrameworkBO.WebServices.RestClients.ApprissHealth.DTO;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Interfaces
{
    public interface IApprissHealthRepository
    {
        Task<string> NorsaviaRequest(LocationDTO location, PatientDTO patient
            , ProviderDTO provider, StatesDTO states);

    }
}
