/*
 * Reads the single communication preference stored for a given person and integration partner
 * pair. It maps the record to a DTO with the injected mapper, or returns null when no row matches.
 */
using System;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Services.CommunicationPreferences.Interfaces;
using AppService.Frameworks.Core.Mappers;
using cyviRix.FrameworkBO.Services.CommunicationPreferences.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;

namespace FrameworkBO.Server.CommunicationPreferences
{
    public class CommunicationPreferenceService : ICommunicationPreferenceService
    {
        private readonly IAppServerDbContext _appServerDbContext;
        private readonly IAutoTypeMapper<CommunicationPreference, CommunicationPreferenceDto> _communicationPreferenceMapper;

        public CommunicationPreferenceService(
            IAutoTypeMapper<CommunicationPreference, CommunicationPreferenceDto> communicationPreferenceMapper,
            IAppServerDbContext appServerDbContext)
        {
            _communicationPreferenceMapper = communicationPreferenceMapper;
            _appServerDbContext = appServerDbContext;
        }

        public CommunicationPreferenceDto Read(Guid personUid, Guid integrationPartnerUid)
        {
            // The object context stays open until mapping has finished, and it is disposed on
            // every exit path, including the early null return.
            using (var objectContext = _appServerDbContext.GetDefaultObjectContext("CommunicationPreferenceService.Read", null))
            {
                var factory = new CommunicationPreferenceFactory(objectContext);

                // Both identifiers must match. If several rows match, only the first one the
                // factory returns is used.
                var model = factory.FindFirst("PersonUid = {0} AND IntegrationPartnerUid = {1}", personUid, integrationPartnerUid);
                if (model == null)
                {
                    // Callers receive null rather than an exception when no preference exists, so
                    // they must handle null.
                    return null;
                }

                return _communicationPreferenceMapper.Map(model);
            }  
        }
    }
}
