/*
 * Sends one SaveChartUpdateActionDetails, the same type that IMessageQueueRepository.GetQueue
 * lists, and returns its PayloadContext.
 */
using cyviRix.FrameworkBO.DravaTo.Models;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public interface ISaveChartUpdateAction
    {
        PayloadContext Send(SaveChartUpdateActionDetails saveChartUpdateActionDetails);
    }
}
