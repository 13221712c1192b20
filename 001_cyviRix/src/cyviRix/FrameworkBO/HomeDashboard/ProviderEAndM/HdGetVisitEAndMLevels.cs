/*
 * Fetches E and M visit level rows from the GetVisitEandMCount procedure for a date range and
 * provider set, and maps each row to HdVisitEAndMLevelDto through the injected mapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AppService.Frameworks.Core.Mappers;
using cyviRix.FrameworkBO.Interfaces.HomeDashboard.ProviderEAndM;
using cyviRix.Prm.BusinessObject;
using Neo.Core;


namespace cyviRix.FrameworkBO.HomeDashboard.ProviderEAndM
{
    public class HdGetVisitEAndMLevels : IHdGetVisitEAndMLevels
    {
        private readonly IAutoTypeMapper<ViewEandMLevel, HdVisitEAndMLevelDto> _visitLevelMapper;
        public HdGetVisitEAndMLevels(IAutoTypeMapper<ViewEandMLevel, HdVisitEAndMLevelDto> visitLevelMapper)
        {
            _visitLevelMapper = visitLevelMapper;
        }
        public async Task<List<HdVisitEAndMLevelDto>> GetLevelsAsync(IObjectContextAsync objectContext, IEnumerable<Guid> providers, DateTime? startDate, DateTime? stopDate)
        {
            // Each Guid is wrapped in single quotes and joined with a comma and space, e.g. two
            // ids give 'id1', 'id2'; an empty set yields an empty string, which is sent as null
            // below.
            string ids = string.Join(", ", providers.Select(x => $"'{x}'"));            
            // Both dates are passed as given, including null.
            var visitEAndMLevels = await objectContext.GetObjectsAsync<ViewEandMLevel>("GetVisitEandMCount", new object[]
            {
                "@startDate", startDate,
                "@stopDate", stopDate,
                "@providersUid", (ids.Length == 0) ? null : ids.ToString(),
            });
            List<HdVisitEAndMLevelDto> HdVisitEAndMLevelDtos =  visitEAndMLevels.Select(l => _visitLevelMapper.Map(l)).ToList();
            return HdVisitEAndMLevelDtos;
        }
        

    }
}
