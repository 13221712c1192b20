/*
 * Declares a generic step that takes IGroupedHistoryDto items and a NeoDate and yields items of
 * the same type.
 */
using System.Collections.Generic;
using AppService.Core.Models.CarePlan.InterfaceDtos;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces.Util.History
{
    public interface IGroupedHistoryDtoUtil
    {
        IEnumerable<T> OnDate<T>(IEnumerable<T> dtoList, NeoDate visitDate) where T : IGroupedHistoryDto;
    }   
}
