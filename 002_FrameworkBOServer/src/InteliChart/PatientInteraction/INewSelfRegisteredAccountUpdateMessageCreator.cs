/*
 * Declares validating an account update and creating a message for a self-registration. Validate
 * takes an IcInteliChartAccountDto, while CreateMessage takes a NewSelfRegistrationDto and a
 * person uid. CreateMessage's errorMessage argument is optional.
 */
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using Neo.Core;
using System;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public interface INewSelfRegisteredAccountUpdateMessageCreator
    {
        UpdateValidationResult Validate(IcInteliChartAccountDto updateDto);
        void CreateMessage(ObjectContext objectContext,
            PayloadContext payloadContext,
           NewSelfRegistrationDto selfRegistrationDto,
           Guid personUid,
           string errorMessage = "");
    }
}
