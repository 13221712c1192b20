/*
 * Void handler that takes a person Guid and a user Guid.
 */
using System;

namespace FrameworkBO.Server.InteliChart.Messages
{
    public interface IIcAuthenticateAccountFailure
    {
        void AuthenticateAccountFailed(Guid personUid, Guid userUid);
    }
}
