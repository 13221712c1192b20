/*
 * Looks up one account responsible party by uid and copies its uid, person uid, corporation uid
 * and name into a transfer object. Read opens its own named default object context and disposes it
 * after the lookup. GetAccountResponsiblePartyDto does the same mapping inside a context the
 * caller already holds, so callers working in one unit of work can reuse it.
 */
using cyviRix.FrameworkBO.Interfaces;
using System;
using FrameworkBO.MobileNeo;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Repositories.AccountResponsibleParties
{
    /// <summary>
    /// Reads account responsible parties as transfer objects.
    /// </summary>
    public class AccountResponsiblePartyRepository : RepositoryBase, IAccountResponsiblePartyRepository
    {
        public AccountResponsiblePartyRepository(IDBContextProvider dbContextProvider) : base(dbContextProvider)
        {
        }

        /// <summary>The server composes it with its app server db context.</summary>
        public AccountResponsiblePartyRepository(IAppServerDbContext appServerDbContext) : base(appServerDbContext)
        {
        }

        /// <summary>
        /// Returns null when no responsible party exists for the given uid.
        /// </summary>
        public AccountResponsiblePartyDto Read(Guid accountResponsiblePartyUid)
        {
            using (ObjectContext objectContext = DBContextProvider.GetDefaultObjectContext("AccountResponsiblePartyRepository.Read"))
            {
                return GetAccountResponsiblePartyDto(objectContext, accountResponsiblePartyUid);
            }
        }

        /// <summary>
        /// Public so a caller with an open context avoids opening a second one; the caller keeps
        /// ownership of that context and must dispose it. A missing row gives null rather than an
        /// exception.
        /// </summary>
        public AccountResponsiblePartyDto GetAccountResponsiblePartyDto(ObjectContext objectContext, Guid accountResponsiblePartyUid)
        {
            AccountResponsibleParty party = new AccountResponsiblePartyFactory(objectContext).FindObject(accountResponsiblePartyUid);
            return party == null ? null : new AccountResponsiblePartyDto
            {
                AccountResponsiblePartyUid = party.AccountResponsiblePartyUid,
                PersonUid = party.PersonUid,
                CorporationUid = party.CorporationUid,
                Name = party.Name
            };
        }
    }
}
