/*
 * Declares how a VisitSmartChart is obtained for a visit id and how actions are created on it from
 * a SoapNoteResponseDto. Action creation reports its outcome through a CommandResult.
 */
using System;
using AppService.Core.Models.ValvivexAI;
using AppService.Core.Models.ValvivexAI.FND;
using AppService.Frameworks.Validation;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces.SmartChart
{
    public interface ISmartChartService
    {
        VisitSmartChart GetCreateVisitSmartChart(ObjectContext objectContext, Guid visitId);
        CommandResult<VisitSmartChart> CreateSmartChartActions(
            ObjectContext objectContext, VisitSmartChart visitSmartChart, SoapNoteResponseDto responseDto);
    }
}
