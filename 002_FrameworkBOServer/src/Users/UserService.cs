/*
 * Changes user records. Each call opens its own default object context, saves and disposes it.
 * IncrementUserLogonCount adds one to a UserPRM's logon count. UpdateUsername replaces a matching
 * login on the UserPRM and the PersonWeb that share an id with the email address, and reports
 * success as a bool.
 */
using FrameworkBO.Server.Interfaces.Users;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Extensions;
using System;

namespace FrameworkBO.Server.Users
{
    public class UserService : IUserService
    {
        private readonly cyviRix.FrameworkBO.Interfaces.IAppServerDbContext _appServerDbContext;

        public UserService(cyviRix.FrameworkBO.Interfaces.IAppServerDbContext appServerDbContext)
        {
            _appServerDbContext = appServerDbContext;
        }

        public void IncrementUserLogonCount(Guid userPrmUid)
        {
            using (var objectContext = _appServerDbContext.GetDefaultObjectContext("UserService.IncrementUserLogonCount"))
            {
                var user = objectContext.GetObject<UserPRM>(userPrmUid);
                // An unknown id is a silent no-op: nothing is saved and no error is raised.
                if (user == null)
                    return;

                user.LogonCount++;
                objectContext.SaveChanges();
            }
        }

        public bool UpdateUsername(Guid id, string emailAddress, string username)
        {
            try
            {
                using (var objectContext = _appServerDbContext.GetDefaultObjectContext("UserService.IncrementUserLogonCount"))
                {
                    var user = objectContext.GetObject<UserPRM>(id);
                    // Comparison ignores case through ToLower, so a login "Anna" matches the
                    // username "anna". Only a record whose current name matches is changed.
                    if(user != null && user.Login.ToLower() == username.ToLower())
                    {
                        user.Login = emailAddress;
                    }

                    // PersonWeb is looked up with the same id as UserPRM. Either record may be
                    // missing without affecting the other.
                    var personWeb = objectContext.GetObject<PersonWeb>(id);
                    if (personWeb != null && personWeb.UserName.ToLower() == username.ToLower())
                    {
                        personWeb.UserName = emailAddress;
                    }

                    // SaveChanges runs even when nothing matched, and the method still returns
                    // true in that case.
                    objectContext.SaveChanges();
                }

                return true;
            }
            catch
            {
                // Any exception becomes false, including one from a null username or login during
                // the ToLower comparison. Changes are then not saved.
                return false;
            }
        }
    }
}
