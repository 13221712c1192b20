/*
 * Plain data holder pairing an account responsible party's key with its person key, corporation
 * key and name.
 */
using System;

namespace cyviRix.FrameworkBO.Repositories.Models
{
    public class AccountResponsiblePartyDto
    {
        public Guid AccountResponsiblePartyUid { get; set; }
        public Guid PersonUid { get; set; }
        public Guid CorporationUid { get; set; }
        public string Name { get; set; }
    }
}
