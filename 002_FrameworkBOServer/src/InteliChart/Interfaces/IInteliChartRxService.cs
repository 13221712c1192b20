/*
 * Creates a refill message from a MedRefillDto and returns a CommandResult that wraps a Guid.
 */
using AppService.Frameworks.Validation;
using FrameworkBO.Server.InteliChart.Models;
using System;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public interface IInteliChartRxService
    {
        CommandResult<Guid> CreateRxRefillMessage(MedRefillDto dto);
    }
}
