/*
 * Works on a DemographicsUpdateDto. Validate needs no person and returns an
 * UpdateValidationResult, while CreateMessage takes the person Guid and returns nothing, so its
 * outcome shows only through the context or exceptions.
 */
using cyviRix.FrameworkBO.DravaTo.Models;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public interface IDemographicUpdateMessageCreator
    {
        void CreateMessage(ObjectContext objectContext, System.Guid personUid, DemographicsUpdateDto demographicsUpdateDto);
        UpdateValidationResult Validate(ObjectContext objectContext, DemographicsUpdateDto demographicsUpdateDto);
    }
}
