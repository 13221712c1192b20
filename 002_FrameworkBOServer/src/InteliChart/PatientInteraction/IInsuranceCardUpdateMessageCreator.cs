/*
 * Declares creating an insurance card update message from a DTO and reporting a bool outcome.
 * ignoreErrors defaults to false when it is omitted.
 */
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public interface IInsuranceCardUpdateMessageCreator
    {
        bool Create(ObjectContext objectContext, PayloadContext payloadContext, IcInsuranceCardInfoDto updateDto, bool ignoreErrors = false);
    }
}
