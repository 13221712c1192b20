/*
 * Declares the social history update contract. Validate checks the DTO within an object context
 * and returns an UpdateValidationResult. CreateMessage builds a message for the given person and
 * returns no result.
 */
using cyviRix.FrameworkBO.DravaTo.Models;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using Neo.Core;
using System;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public interface ISocialHistoryUpdateMessageCreator
    {
        void CreateMessage(ObjectContext objectContext, Guid personUid, SocialHistoryUpdateDto socialHistoryUpdate);
        UpdateValidationResult Validate(ObjectContext objectContext, SocialHistoryUpdateDto socialHistoryUpdate);
    }
}
