/*
 * Looks up one plug-in setting by clearinghouse uid and setting name. The found business object
 * goes through the injected mapper and is returned as a DTO.
 */
using AppService.Frameworks.Core.Mappers;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Plugins
{
    public class PlugInSettingsService : IPlugInSettingsService
    {
        private readonly IAutoTypeMapper<cyviRix.Prm.BusinessObject.PlugInSettings, PlugInSettingsDto> _plugInSettingsMapper;

        public PlugInSettingsService(IAutoTypeMapper<cyviRix.Prm.BusinessObject.PlugInSettings, PlugInSettingsDto> plugInSettingsMapper)
        {
            _plugInSettingsMapper = plugInSettingsMapper;
        }

        public PlugInSettingsDto GetPlugInSettings(ObjectContext objectContext, Guid claimClearingHouseUid, string name)
        {
            var plugInSettingsFactory = new Prm.BusinessObject.PlugInSettingsFactory(objectContext);
            // The {0} and {1} placeholders take the uid and the name in that order. Only the
            // single object FindFirst returns is mapped, even if several rows match.
            var result = plugInSettingsFactory.FindFirst("ClaimClearingHouseUid = {0} AND Name = {1}",
                                                         claimClearingHouseUid,
                                                         name);

            return _plugInSettingsMapper.Map(result);
        }
    }
}
