/*
 * Reads the polling processor configuration rows from the database and maps them to
 * IcProcessorDto. GetProcessorList returns a filtered list sorted by ProcessingOrder, and
 * GetProcessorConfig looks up a single row by its SendablePayload. Each call opens its own context
 * and disposes it once the results are mapped.
 */
using System.Collections.Generic;
using System.Linq;
using AppService.Frameworks.Core.Mappers;
using Neo.Core;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.InteliChart.PayloadsPolling
{
    public class PollingConfig : IPollingConfig
    {
        private readonly IAppServerDbContext _dbContextProvider;
        private readonly IAutoTypeMapper<ListIcPollingProcessor, IcProcessorDto> _icPollingProcessorMapper;

        public PollingConfig(IAppServerDbContext dbContext, IAutoTypeMapper<ListIcPollingProcessor, IcProcessorDto> icPollingProcessorMapper)
        {
            _dbContextProvider = dbContext;
            _icPollingProcessorMapper = icPollingProcessorMapper;
        }

        /// <summary>
        /// Defaults return only active processors of any priority. For example, (false, false)
        /// filters on Inactive = false, and (true, true) filters only on IsPriority = true.
        /// </summary>
        public IList<IcProcessorDto> GetProcessorList(bool onlyPriority = false, bool includeInactive = false)
        {
            using var objContext = _dbContextProvider.GetDefaultObjectContext("PollingConfig.GetProcessorList");
            var fSpec = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(ListIcPollingProcessor)));
            var qualifier = new Neo.Core.Qualifiers.DynamicQualifier();
            if (!includeInactive) qualifier.AppendCondition("Inactive", Neo.Core.Qualifiers.DynamicQualifier.ComparisonType.Equal, false);
            if (onlyPriority) qualifier.AppendCondition("IsPriority", Neo.Core.Qualifiers.DynamicQualifier.ComparisonType.Equal, true);

            fSpec.Qualifier = qualifier.Qualifer;
            // Ascending ProcessingOrder is the order in which callers receive the processors.
            fSpec.SortOrderings = new[]
            {
                new PropertyComparer("ProcessingOrder", SortDirection.Ascending)
            };

            // ToList maps every row while the context from the using declaration is still open, so
            // the returned DTOs do not depend on it.
            return objContext.GetObjects<ListIcPollingProcessor>(fSpec).Select(x =>
            {
                var icProcessorDto = _icPollingProcessorMapper.Map(x);
                return icProcessorDto;
            }).ToList();
        }

        public IcProcessorDto? GetProcessorConfig(string sendablePayload)
        {
            using var objContext = _dbContextProvider.GetDefaultObjectContext("PollingConfig.GetProcessor");
            var fSpec = new FetchSpecification(typeof(ListIcPollingProcessor))
            {
                Qualifier = Qualifier.Format("SendablePayload={0}", sendablePayload)
            };

            // Refresh is passed as the fetch rule. If no row matches, the method returns null
            // instead of a mapped DTO.
            var icPollingProcessor = objContext.GetObject(fSpec, GetObjectsRules.Refresh) as ListIcPollingProcessor;
            return icPollingProcessor is null ? default : _icPollingProcessorMapper.Map(icPollingProcessor);
        }
    }
}
