/*
 * Exposes the logged-in user held by the server runtime context repository. The value is read
 * again on each access of CurrentUser and is not cached here.
 */
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO;
using Neo.Core;

namespace FrameworkBO.Server.Users
{
    public class AppServerLoggedInUserService : ILoggedInUserService
    {
        private readonly IServerRuntimeContextRepository _serverRuntimeContextRepository;

        public AppServerLoggedInUserService(IServerRuntimeContextRepository serverRuntimeContextRepository)
        {
            _serverRuntimeContextRepository = serverRuntimeContextRepository;
        }
        public CurrentUserDto CurrentUser => _serverRuntimeContextRepository.LoggedInUser;
    }
}
