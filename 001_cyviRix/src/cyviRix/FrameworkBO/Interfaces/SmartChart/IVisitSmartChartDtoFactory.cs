/*
 * Declares a mapping from a VisitSmartChart business object to a VisitSmartChartDto.
 */
using AppService.Core.Models.ValvivexAI;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Interfaces.SmartChart
{
    public interface IVisitSmartChartDtoFactory
    {
        VisitSmartChartDto CreateVisitSmartChartDto(VisitSmartChart visitSmartChart);
    }
}
