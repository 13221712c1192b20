/*
 * Exposes the current server runtime context and calling user through an interface, and builds a
 * small record of that user by looking the uid up in the server database.
 */
using System;
using cyviRix.Framework.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.Framework.Context
{
    public class ServerRuntimeContextRepository : IServerRuntimeContextRepository
    {
        public ServerRuntimeContext CurrentRuntimeContext => ServerRuntimeContext.CurrentRuntimeContext;

        public Guid CurrentUser => ServerRuntimeContext.CurrentUser;

        /// <summary>The current call's user (UserPRM) with its login, read from the server's database.</summary>
        public CurrentUserDto LoggedInUser
        {
            get
            {
                Guid userUid = CurrentUser;
                // The object context is opened only for this lookup and disposed once the record
                // is built.
                using (ObjectContext context = CurrentRuntimeContext.DBConnection.GetObjectContext(GetType().ToString()))
                {
                    UserPRM user = new UserPRMFactory(context).FindObject(userUid);
                    // When FindObject returns null, the record still carries the uid, with Login
                    // left null.
                    return new CurrentUserDto { UserUid = userUid, Login = user?.Login };
                }
            }
        }
    }
}
