/*
 * Declares two reads of an AccountResponsiblePartyDto by UID, one taking only the UID and one also
 * taking an ObjectContext, on top of IRepositoryBase.
 */
using System;
using cyviRix.Framework;
using cyviRix.FrameworkBO.Repositories;
using cyviRix.FrameworkBO.Repositories.Models;
using Neo.Core;

namespace cyviRix.FrameworkBO.Repositories.Interfaces
{
    public interface IAccountResponsiblePartyRepository : IRepositoryBase
    {
        AccountResponsiblePartyDto Read(Guid accountResponsiblePartyUid);

        AccountResponsiblePartyDto GetAccountResponsiblePartyDto(ObjectContext objectContext, Guid accountResponsiblePartyUid);
    }
}
