using System;
using System.Threading;
using AppService.Core.Models.Users;

namespace AppService.Core.Security
{
    /// <summary>
    /// Keeps the last revocation time for the life of the process (UTC); one revocation applies to every user.
    /// </summary>
    public class JwtRevocationRepository : IJwtRevocationRepository
    {
        private static long _lastRevocationTicks = DateTime.MinValue.Ticks;

        public DateTime GetLastJwtRevocation(CurrentUser user)
        {
            return new DateTime(Interlocked.Read(ref _lastRevocationTicks), DateTimeKind.Utc);
        }

        public void SetJwtRevocation()
        {
            Interlocked.Exchange(ref _lastRevocationTicks, DateTime.UtcNow.Ticks);
        }
    }
}
