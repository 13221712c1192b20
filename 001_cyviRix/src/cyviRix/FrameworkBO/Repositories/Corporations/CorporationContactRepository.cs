/*
 * Turns corporation rows into contact transfer objects, either one by uid or many from a
 * comma-separated uid string. Both public methods open a named default context from the app server
 * db context and look rows up through a corporation factory over that context. Each found row goes
 * through the shared Map, so single and batch results have the same shape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Repositories.Corporations
{
    /// <summary>
    /// Reads a corporation's name, email addresses and phone numbers from its Corporation row.
    /// </summary>
    public class CorporationContactRepository : RepositoryBase, ICorporationContactRepository
    {
        public CorporationContactRepository(IAppServerDbContext appServerDbContext)
            : base(appServerDbContext)
        {
        }

        /// <summary>
        /// Null when there is no such corporation.
        /// </summary>
        public CorporationContactInformationDto GetCorporationContact(Guid corporationUid)
        {
            using (var context = AppServerDbContext.GetDefaultObjectContext("CorporationContactRepository.GetCorporationContact"))
            {
                var corporation = new CorporationFactory(context).FindObject(corporationUid);
                return corporation == null ? null : Map(corporation);
            }
        }

        /// <summary>
        /// The UIDs are separated by commas; unknown corporations are left out.
        /// </summary>
        public List<CorporationContactInformationDto> GetCorporationContacts(string corporationUids)
        {
            using (var context = AppServerDbContext.GetDefaultObjectContext("CorporationContactRepository.GetCorporationContacts"))
            {
                var factory = new CorporationFactory(context);
                // A null string counts as empty and gives an empty list. Empty pieces, such as
                // those from "a,,b" or a trailing comma, are dropped. Each piece is trimmed before
                // Guid.Parse, which throws on any piece that is not a valid Guid. ToList runs the
                // lazy query while the context is still open.
                return (corporationUids ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(uid => factory.FindObject(Guid.Parse(uid.Trim())))
                    .Where(corporation => corporation != null)
                    .Select(Map)
                    .ToList();
            }
        }

        private static CorporationContactInformationDto Map(Corporation corporation)
        {
            return new CorporationContactInformationDto
            {
                CorporationUid = corporation.CorporationUid,
                Name = corporation.Name,
                Email1 = corporation.Email1,
                Email2 = corporation.Email2,
                Phone1 = corporation.Phone1?.PhoneNumber,
                Phone2 = corporation.Phone2?.PhoneNumber,
                Phone3 = corporation.Phone3?.PhoneNumber,
                Phone4 = corporation.Phone4?.PhoneNumber
            };
        }
    }
}
