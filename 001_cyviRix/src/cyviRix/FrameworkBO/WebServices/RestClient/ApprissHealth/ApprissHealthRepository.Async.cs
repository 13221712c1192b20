/*
 * Implements the interface's task-returning NorsaviaRequest by calling the class's own
 * NorsaviaRequest at once and wrapping its string in an already completed task.
 */
using System.Threading.Tasks;
using cyviRix.FrameworkBO.WebServices.RestClients.ApprissHealth.DTO;
using cyviRix.FrameworkBO.WebServices.RestClients.Interfaces;

namespace cyviRix.FrameworkBO.WebServices.RestClients.ApprissHealth
{
    public partial class ApprissHealthRepository : IApprissHealthRepository
    {
        Task<string> IApprissHealthRepository.NorsaviaRequest(LocationDTO location, PatientDTO patient, ProviderDTO provider, StatesDTO states)
        {
            return Task.FromResult(NorsaviaRequest(location, patient, provider, states));
        }
    }
}
