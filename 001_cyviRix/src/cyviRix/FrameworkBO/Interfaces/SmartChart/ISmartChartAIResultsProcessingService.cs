/*
 * Declares two operations on a visit that use the object context, the current user and the visit.
 * One turns them into a string. The other takes a SoapNoteResponseDto, along with the user's Guid,
 * and returns a DTO of the same type.
 */
using System;
using AppService.Core.Models.ValvivexAI;
using AppService.Core.Models.ValvivexAI.FND;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.Interfaces;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces.SmartChart
{
    public interface ISmartChartAIResultsProcessingService
    {
        SoapNoteResponseDto ProcessSoapNoteDto(ObjectContext objectContext, ICurrentUserBase currentUser, Guid currentUserId, Visit visit, SoapNoteResponseDto soapNoteDto);
        string AiCompletionsPreProcessing(ObjectContext objectContext, ICurrentUserBase currentUser, Visit visit);
    }
}
