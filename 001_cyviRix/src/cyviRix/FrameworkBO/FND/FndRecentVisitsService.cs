/*
 * Loads a patient's recent visits through the named procedure and adds the recent-visits tile
 * cache limit from the product parameters. When a timespan id is given, the search window starts
 * at the date computed from that stored timespan. Otherwise it starts three years before now. The
 * current visit id and the display count are passed along as well.
 */
using AppService.Core.Models.FND.RecentVisits;
using AppService.Frameworks.Core.Extensions;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.FND;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;
using System;
using System.Linq;

namespace cyviRix.FrameworkBO.FND
{
	public class FndRecentVisitsService : IFndRecentVisitsService
	{
		private readonly string recentVisitSProc = "LoadRecentVisits";

		public CommandResult<RecentVisitsDto> GetRecentVisits(ObjectContext context, Guid patientId, Guid visitId, int limit = 4, Guid? timeSpan = null)
		{
			string startDate;
			if (timeSpan != null)
			{
				var timespanFactory = new ListTimespanFactory(context);
				var timespan = timespanFactory.FindObject(timeSpan);
				var timespanCalc = new TimespanCalculator(timespan.DataXml);
				startDate = timespanCalc.StartDate.ToString();
			}
			else
			{
				// Both branches turn the start date into text in the current culture's format
				// before it is sent as @StartDate.
				startDate = DateTime.Now.AddYears(-3).ToString();
			}

			var result = context.FetchEntityList(recentVisitSProc,
				"@PatientUid", patientId,
				"@VisitUid", visitId,
				"@StartDate", startDate,
				"@DisplayCount", limit)
				as IEntityObjectList<ViewRPNVisit>;

			var outDto = new RecentVisitsDto()
			{
				CacheLimit = ListProductParameter.GetParameterValue<int>(context, nameof(ListProductParameter.RecentVisitsTileCacheLimit)),
				RecentVisitDtos = result.Select(x => x.Map<RecentVisitDto>()).ToList()
			};
			return outDto;
		}
	}
}
