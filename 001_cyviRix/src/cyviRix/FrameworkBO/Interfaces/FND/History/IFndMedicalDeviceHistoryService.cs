/*
 * Declares two lookups that return medical device rows as plain lists: one driven by a search DTO,
 * the other by a patient and grouping id.
 */
using AppService.Core.Models.History;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces.FND.History
{
    public interface IFndMedicalDeviceHistoryService
    {
        IList<MedicalDeviceDto> GetMedicalDevices(ObjectContext objectContext, MedicalDeviceSearchDto medicalDeviceSearchDto);
        IList<MedicalDeviceDto> GetMedicalDeviceHistoryByGroupingId(ObjectContext objectContext, Guid patientId, Guid groupingId);
    }
}
