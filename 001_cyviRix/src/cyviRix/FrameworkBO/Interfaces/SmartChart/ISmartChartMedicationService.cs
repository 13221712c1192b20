/*
 * Declares one operation that takes a visit's list of MedicationsDto together with the object
 * context and current user, and returns a list of the same element type.
 */
using AppService.Core.Models.ValvivexAI;
using cyviRix.Prm.BusinessObject.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System.Collections.Generic;
using System;
using AppService.Core.Models.ValvivexAI.FND;

namespace cyviRix.FrameworkBO.Interfaces.SmartChart
{
    public interface ISmartChartMedicationService
    {
        List<MedicationsDto> ProcessMedList(ObjectContext objectContext, ICurrentUserBase currentUser, Guid currentUserId, Visit visit, List<MedicationsDto> medList);
    }
}
