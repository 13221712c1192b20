/*
 * Declares creating a primary identification update message from a DTO and returning a bool.
 * ignoreErrors is optional and defaults to false.
 */
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public interface IPrimaryIdentificationUpdateMessageCreator
    {
        bool Create(ObjectContext objectContext, PayloadContext payloadContext, IcPrimaryIdentificationInfoDto updateDto, bool ignoreErrors = false);
    }
}
