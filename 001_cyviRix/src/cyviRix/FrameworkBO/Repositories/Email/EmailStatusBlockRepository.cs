/*
 * Reads the blocked-address table: one call looks up the token stored for an address, the other
 * returns every distinct blocked address. Both open a fresh object context from the injected
 * provider and dispose it before returning. The results are plain strings, not tracked entities.
 */
using System.Linq;
using Neo.Core;
using Neo.Framework;
using cyviRix.Prm.BusinessObject;
using System;
using System.Collections.Generic;
using FrameworkBO.MobileNeo;
using cyviRix.FrameworkBO.Repositories.Interfaces;

namespace cyviRix.FrameworkBO.Repositories.Email
{
    /// <summary>
    /// EmailStatusBlockRepository
    /// </summary>
    public class EmailStatusBlockRepository : IEmailStatusBlockRepository
    {
        private readonly IDBContextProvider _dbContextProvider;

        public EmailStatusBlockRepository(IDBContextProvider dbContextProvider)
        {
            _dbContextProvider = dbContextProvider;
        }
        public string ReadBlockToken(string emailAddress)
        {
            using (Neo.Core.ObjectContext context = _dbContextProvider.GetDefaultObjectContext(nameof(EmailStatusRepository) + "." + nameof(EmailStatusRepository.ReadEmailStatusList)))
            {
                EmailStatusBlockFactory factory = new EmailStatusBlockFactory(context);

                // Matches on EmailAddress through a formatted qualifier; if several rows share the
                // address, whichever FindFirst returns wins.
                EmailStatusBlock statusBlock = factory.FindFirst("EmailAddress = {0}", emailAddress);
                // No matching row yields null rather than an exception.
                string blockToken = statusBlock == null ? null : statusBlock.BlockToken;

                return blockToken;
            }
        }

        /// <summary>
        /// Read all blocked email addresses
        /// </summary>
        /// <returns></returns>
        public List<string> ReadEmailListAll()
        {
            using (Neo.Core.ObjectContext context = _dbContextProvider.GetDefaultObjectContext(nameof(EmailStatusRepository) + "." + nameof(ReadEmailListAll)))
            {
                List<string> emailList = new List<string>();
                EmailStatusBlockFactory factory = new EmailStatusBlockFactory(context);
                var list1 = factory.FindAllObjects();

                // Duplicates are dropped and first-seen order is kept. Example: rows a, b, a give
                // [a, b]. Contains scans the whole list, so the cost grows with the square of the
                // row count.
                foreach (EmailStatusBlock emailBlocked in list1)
                {
                    if (!emailList.Contains(emailBlocked.EmailAddress))
                    {
                        emailList.Add(emailBlocked.EmailAddress);
                    }
                }

                return emailList;
            }
        }

    }
}
