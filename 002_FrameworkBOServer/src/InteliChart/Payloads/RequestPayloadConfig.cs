/*
 * Reads request processor configuration rows and maps each row to an IcProcessorDto.
 * GetProcessorConfig looks up one row by its SendablePayload name and returns null when nothing
 * matches. GetProcessorList returns every row whose Inactive flag is false. Each method opens and
 * disposes its own object context, and it finishes mapping before that context is closed.
 */
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces;
using AppService.Frameworks.Core.Mappers;
using Neo.Core;
using Neo.Core.Qualifiers;
using System.Collections.Generic;
using System.Linq;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.Interfaces;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class RequestPayloadConfig : IRequestPayloadConfig
    {
        private readonly IAppServerDbContext _dbContextProvider;
        private readonly IAutoTypeMapper<ListIcRequestProcessor, IcProcessorDto> _icRequestProcessorMapper;

        public RequestPayloadConfig(IAppServerDbContext dbContext, IAutoTypeMapper<ListIcRequestProcessor, IcProcessorDto> icRequestProcessorMapper)
        {
            _dbContextProvider = dbContext;
            _icRequestProcessorMapper = icRequestProcessorMapper;
        }

        public IcProcessorDto GetProcessorConfig(string sendablePayload)
        {
            using (var oc = _dbContextProvider.GetDefaultObjectContext("RequestPayloadConfig.GetProcessor"))
            {
                // This lookup does not filter on Inactive, so an inactive processor is still
                // returned by name.
                var fetchSpecification = new FetchSpecification(typeof(ListIcRequestProcessor))
                {
                    Qualifier = Qualifier.Format("SendablePayload={0}", sendablePayload)
                };

                var icRequestProcessor = oc.GetObject<ListIcRequestProcessor>(fetchSpecification);
                if (icRequestProcessor == null)
                {
                    return null;
                }

                return _icRequestProcessorMapper.Map(icRequestProcessor);
            }
        }

        public IList<IcProcessorDto> GetProcessorList()
        {
            using (var oc = _dbContextProvider.GetDefaultObjectContext("RequestPayloadConfig.GetProcessorList"))
            {
                var fetchSpec = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(ListIcRequestProcessor), true));
                var qualifier = new DynamicQualifier();
                qualifier.AppendCondition("Inactive", DynamicQualifier.ComparisonType.EqualTo, false);
                fetchSpec.Qualifier = qualifier.Qualifer;

                // ToList forces the query and mapping to run inside the using block, before the
                // object context is disposed. Deferred enumeration would run against a disposed
                // context.
                return oc.GetObjects<ListIcRequestProcessor>(fetchSpec)
                    .Select(x =>
                    {
                        return _icRequestProcessorMapper.Map(x);
                    }).ToList();
            }
        }
    }
}
