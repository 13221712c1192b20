/*
 * Contract for user upkeep: one call increments a user's logon count, and another updates the
 * username with an email address and reports success.
 */
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Extensions;
using System;
using FrameworkBO.Server.Users;

namespace FrameworkBO.Server.Interfaces.Users
{
    public interface IUserService
    {
        void IncrementUserLogonCount(Guid userPrmUid);
        bool UpdateUsername(Guid id, string emailAddress, string username);
    }
}
