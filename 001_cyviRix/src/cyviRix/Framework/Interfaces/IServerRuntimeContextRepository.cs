using System;
using cyviRix.Framework.Context;

namespace cyviRix.Framework.Interfaces
{
    /// <summary>
    /// Gives the running application server's runtime context and the user the current call runs for.
    /// </summary>
    public interface IServerRuntimeContextRepository
    {
        ServerRuntimeContext CurrentRuntimeContext { get; }
        Guid CurrentUser { get; }

        /// <summary>The current call's user with its login.</summary>
        CurrentUserDto LoggedInUser { get; }
    }
}
