using System;
using AppService.Core.Models.Users;

namespace AppService.Core.Security
{
    /// <summary>
    /// When tokens were last revoked; tokens issued before that are no longer accepted.
    /// </summary>
    public interface IJwtRevocationRepository
    {
        /// <summary>
        /// The last revocation that applies to the user's database, or DateTime.MinValue when none.
        /// </summary>
        DateTime GetLastJwtRevocation(CurrentUser user);

        void SetJwtRevocation();
    }
}
