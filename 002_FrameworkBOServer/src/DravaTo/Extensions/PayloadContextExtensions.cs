/*
 * Records an update validation result in the payload's polling details. It goes into the success
 * list when IsSuccess is true and into the failure list otherwise, tagged with an update type that
 * defaults to Person.
 */
using FrameworkBO.Server.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.Extensions
{
    public static class PayloadContextExtensions
    {
        public static void AddPayloadUpdateIdentifier(
            this PayloadContext payloadContext, 
            UpdateValidationResult validationResult,
            PollingDetailsUpdateType type = PollingDetailsUpdateType.Person)
        {
            var details = new PollingUpdateIdentifier
            {
                Result = validationResult,
                Type = type
            };

            if (validationResult.IsSuccess)
            {
                payloadContext.PollingDetails.SuccessIdentifiers.Add(details);
            }
            else
            {
                payloadContext.PollingDetails.FailureIdentifiers.Add(details);
            }
        }
    }
}
