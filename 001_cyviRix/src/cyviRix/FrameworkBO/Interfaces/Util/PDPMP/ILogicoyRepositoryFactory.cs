/*
 * Declares creation of an ILogicoyRepository from a base URL, username, password and environment
 * name.
 */
using cyviRix.FrameworkBO.WebServices.RestClients.Interfaces;

namespace cyviRix.FrameworkBO.Interfaces.Util.PDPMP
{
    public interface ILogicoyRepositoryFactory
    {
        ILogicoyRepository Create(string baseurl, string username, string password, string environment);
    }
}
