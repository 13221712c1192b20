/*
 * Declares the async query that loads HdVisitEAndMLevelDto rows for a set of providers, with
 * optional start and end dates, through an IObjectContextAsync.
 */
using cyviRix.FrameworkBO.HomeDashboard.ProviderEAndM;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.Interfaces.HomeDashboard.ProviderEAndM
{
    public interface IHdGetVisitEAndMLevels
    {
        Task<List<HdVisitEAndMLevelDto>> GetLevelsAsync(IObjectContextAsync objectContext, IEnumerable<Guid> providers, DateTime? startDate, DateTime? endDate);
    }
}
