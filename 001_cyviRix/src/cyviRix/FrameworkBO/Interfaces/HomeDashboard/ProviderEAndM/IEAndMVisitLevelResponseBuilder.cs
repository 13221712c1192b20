/*
 * Turns a list of HdVisitEAndMLevelDto rows into one ProviderEAndMDto, taking no context or
 * database argument.
 */
using AppService.Core.Models.HomeDashboard.ProviderEAndM;
using cyviRix.FrameworkBO.HomeDashboard.ProviderEAndM;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces.HomeDashboard.ProviderEAndM
{
    public interface IEAndMVisitLevelResponseBuilder
    {
        ProviderEAndMDto Build(List<HdVisitEAndMLevelDto> levels);
    }
}
