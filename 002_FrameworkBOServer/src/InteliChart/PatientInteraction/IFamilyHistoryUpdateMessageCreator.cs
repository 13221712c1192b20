/*
 * Same shape as IDemographicUpdateMessageCreator, for a FamilyHistoryUpdateDto. Validate takes no
 * person and returns an UpdateValidationResult, while CreateMessage takes the person Guid and
 * returns nothing.
 */
using cyviRix.FrameworkBO.DravaTo.Models;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using Neo.Core;
using System;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public interface IFamilyHistoryUpdateMessageCreator
    {
        void CreateMessage(ObjectContext objectContext, Guid personUid, FamilyHistoryUpdateDto familyHistoryUpdate);
        UpdateValidationResult Validate(ObjectContext objectContext, FamilyHistoryUpdateDto familyHistoryUpdate);
    }
}
