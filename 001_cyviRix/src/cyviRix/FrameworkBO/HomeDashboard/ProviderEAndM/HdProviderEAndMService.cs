/*
 * Serves the provider E and M chart request. It resolves the date range, loads visit levels for
 * the requested providers through IHdGetVisitEAndMLevels, and hands them to the response builder,
 * whose DTO is the result.
 */
using System;
using System.Threading.Tasks;
using AppService.Core.Models.HomeDashboard.ProviderEAndM;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.HomeDashboard.ProviderEAndM;
using cyviRix.Prm.BusinessObject;
using Ardalis.GuardClauses;
using Neo.Core;

namespace cyviRix.FrameworkBO.HomeDashboard.ProviderEAndM
{
    public class HdProviderEAndMService : IHdProviderEAndMService
    {
        private readonly IHdGetVisitEAndMLevels hdGetVisitEAndMLevels;
        private readonly IEAndMVisitLevelResponseBuilder _eAndMVisitLevelResponseBuilder;

        public HdProviderEAndMService(IHdGetVisitEAndMLevels hdGetVisitEAndMLevels, IEAndMVisitLevelResponseBuilder eAndMVisitLevelResponseBuilder)
        {
            this.hdGetVisitEAndMLevels = hdGetVisitEAndMLevels;
            _eAndMVisitLevelResponseBuilder = eAndMVisitLevelResponseBuilder;
        }
        public async Task<CommandResult<ProviderEAndMDto>> GetProviderEAndMLevelsAsync(ObjectContext objectContext, ProviderEAndMRequest request)
        {
            // Guard clauses throw ArgumentNullException for a null request or provider list
            // instead of returning a failure result.
            Guard.Against.Null(request, nameof(request));
            Guard.Against.Null(request.ProviderIds, nameof(request.ProviderIds));
            
            var startDate = request.StartDate;
            var endDate = request.EndDate;

            // Request dates are used as sent when TimespanId is empty or is the custom-dates id;
            // any other id replaces both with dates calculated from that stored timespan's
            // DataXml, even if the request carried dates.
            if (request.TimespanId != Guid.Empty && request.TimespanId != SystemGuid.ListTimespanCustomDates)
            {
                var lts = objectContext.GetObjectFromTable<ListTimespan>(request.TimespanId, ObjectContext.LoadRules.IfNotCached);
                var tc = new cyviRix.Framework.Util.TimespanCalculator(lts.DataXml);
                startDate = tc.StartDate;
                endDate = tc.EndDate;
            }

            var visitLevels = await hdGetVisitEAndMLevels.GetLevelsAsync(objectContext, request.ProviderIds, startDate, endDate);
            return _eAndMVisitLevelResponseBuilder.Build(visitLevels);
        }
    }
}
