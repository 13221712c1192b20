/*
 * Returns a URL string for the given object context and parameters DTO.
 */
using Neo.Core;

using cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.DTO;

namespace cyviRix.FrameworkBO.WebServices
{
    public interface IClearGageService
    {
        string GetClearGageUrl(ObjectContext objectContext, ParametersDTO parameters);
    }
}
