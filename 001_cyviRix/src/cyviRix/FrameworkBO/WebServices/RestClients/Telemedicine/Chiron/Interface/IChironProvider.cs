/*
 * Provider calls: a paged list that can be filtered by practice or user, create and update from an
 * outgoing DTO, and delete by practice and user ids. The delete response holds the plain provider
 * DTO, not an incoming one.
 */
using cyviRix.FrameworkBO.WebServices.RestClients.Telemedicine.Chiron.DTO;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Telemedicine.Chiron.Interface
{
    public interface IChironProvider
    {

        ChironResponse<ChironProvidersDto_In> GetProviders(string practice_id = null, string user_id = null, int page = 1);

        ChironResponse<ChironProviderDto_In> UpdateProvider(ChironProviderDto_Out dto);

        ChironResponse<ChironProviderDto_In> CreateProvider(ChironProviderDto_Out dto);

        ChironResponse<ChironProviderDto> DeleteProvider(string practice_Id, string user_Id);
    }
}
