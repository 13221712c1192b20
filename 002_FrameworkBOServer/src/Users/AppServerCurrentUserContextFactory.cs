/*
 * Builds ICurrentUserContext objects for server-side work that has no interactive login. The
 * private Create method fills in the database config from the app server's DB context. It also
 * sets a CurrentUser that has no username or email, a job-service token type and the feature list
 * "*". CreateForJob passes no device id, so a random one is made. CreateForWcf uses the remote
 * session id instead. CreateFull builds on Create and then adds the client id read from the
 * database and a replication flag.
 */
using System;
using System.Collections.Generic;
using AppService.Core.Models.Configuration;
using AppService.Core.Models.Security;
using AppService.Core.Models.Users;
using AppService.Core.Services.Users;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
namespace FrameworkBO.Server.Users
{
    public class AppServerCurrentUserContextFactory
    {
        private readonly IServerRuntimeContextRepository _serverRuntimeContextRepository;
        private readonly IAppServerDbContext _appServerDbContext;
        private readonly IMobileUtil _mobileUtil;

        public AppServerCurrentUserContextFactory(IServerRuntimeContextRepository serverRuntimeContextRepository, IAppServerDbContext appServerDbContext, IMobileUtil mobileUtil)
        {
            _serverRuntimeContextRepository = serverRuntimeContextRepository;
            _appServerDbContext = appServerDbContext;
            _mobileUtil = mobileUtil;
        }

        public ICurrentUserContext CreateForJob()
        {
            return this.Create();
        }

        public ICurrentUserContext CreateForWcf()
        {
            // The WCF remote session id becomes the DeviceId. If it comes back null, Create falls
            // back to a new Guid.
            return this.Create(cyviRix.Framework.Security.SecurityManager.GetRemoteSessionId());
        }

        private ICurrentUserContext Create(string deviceId = null)
        {
            var currentUserContext = new AppServerCurrentUserContext();
            var databaseRepository = _appServerDbContext.DBContext;
            currentUserContext.SetServerDatabaseConfig(new CustomerDatabaseConfig()
            {
                DatabaseName = databaseRepository.Database,
                DatabaseServerName = databaseRepository.Server
            }, true);

            // Jobs pass no device id, so each context they create gets its own random Guid string.
            deviceId = deviceId ?? Guid.NewGuid().ToString();

            // The user id comes from the server runtime context, not from a login. CachePartition
            // copies the CacheKey of the context just created, so it must be set after that object
            // exists.
            currentUserContext.CurrentUser = new CurrentUser()
            {
                Username = null,
                Email = null,
                UserId = _serverRuntimeContextRepository.CurrentUser,
                DeviceId = deviceId,
                DeviceInformation = System.Environment.MachineName,
                CachePartition = currentUserContext.CacheKey,
                DatabaseName = databaseRepository.Database,
                DatabaseServer = databaseRepository.Server,
                Features = new System.Collections.Generic.List<string>()
                {
                    "*"
                },
                UserType = DralanoUserType.User,
                TokenType = TokenType.JobService,
            };
            return currentUserContext;
        }

        public ICurrentUserContext CreateFull(string deviceId = null)
        {
            // CreateFull reuses Create and only adds fields to the result, so its device id rule
            // is the same as Create's.
            var currentUserContext = this.Create(deviceId);

            var databaseRepository = _appServerDbContext.DBContext;

            string clientId;
            // A short-lived default object context is opened only to read the client id, and it is
            // disposed before the context is changed.
            using (var objectContext = _appServerDbContext.GetDefaultObjectContext("AppServerCurrentUserContextFactory"))
            {
                clientId = _mobileUtil.GetClientId(objectContext);
            }

            // The client id is written both to the database config and to the user, so the two
            // stay equal.
            currentUserContext.CurrentUserDatabaseConfig.Id = clientId;
            currentUserContext.CurrentUser.ClientId = clientId;
            // The flag is true only when the DB context is the concrete DBContext type and reports
            // that it is replicated. Any other implementation gives false.
            currentUserContext.CurrentUser.IsReplicationDatabase = databaseRepository is DBContext dbContext && dbContext.IsReplicatedDB();

            return currentUserContext;
        }
    }
}
