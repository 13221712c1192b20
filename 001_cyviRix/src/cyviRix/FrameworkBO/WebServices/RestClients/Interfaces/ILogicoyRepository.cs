using cyviRix.FrameworkBO.WebServices.RestClients.LogiCoy.DTO;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Interfaces
{
    public interface ILogicoyRepository
    {
        /// <summary>
        /// The parameter order differs from IApprissHealthRepository.NorsaviaRequest even though
        /// the types have the same names.
        /// </summary>
        Task<string> NorsaviaRequest(PatientDTO patient, ProviderDTO provider, LocationDTO location
            , StatesDTO states);

    }
}
