/*
 * Builds an ApprissHealthRepository from a base URL, credentials and environment name, and returns
 * it through the IApprissHealthRepository interface so that callers depend only on the factory
 * contract.
 */
using cyviRix.FrameworkBO.Interfaces.Util.PDPMP;
using cyviRix.FrameworkBO.WebServices.RestClients.ApprissHealth;
using cyviRix.FrameworkBO.WebServices.RestClients.Interfaces;

namespace cyviRix.FrameworkBO.Util.PDPMP
{
    public class ApprissHealthRepositoryFactory : IApprissHealthRepositoryFactory
    {
        public IApprissHealthRepository Create(string baseurl, string username, string password, string environment)
        {
            var repository = new ApprissHealthRepository(baseurl, username, password, environment);
            return repository;
        }
    }
}
