/*
 * Creates a LogicoyRepository from the given base URL, username, password and environment and
 * returns it as ILogicoyRepository; each call builds a new instance, with nothing cached.
 */
using cyviRix.FrameworkBO.Interfaces.Util.PDPMP;
using cyviRix.FrameworkBO.WebServices.RestClients.Interfaces;
using cyviRix.FrameworkBO.WebServices.RestClients.LogiCoy;

namespace cyviRix.FrameworkBO.Util.PDPMP
{
    public class LogicoyRepositoryFactory : ILogicoyRepositoryFactory
    {
        public ILogicoyRepository Create(string baseurl, string username, string password, string environment)
        {
            var repository = new LogicoyRepository(baseurl, username, password, environment);
            return repository;
        }
    }
}
