/*
 * Declares the medical history update contract. Validate checks a MedicalHistoryUpdateDto within
 * an object context and returns an UpdateValidationResult. CreateMessage builds a message for the
 * person named by personUid and returns nothing, so callers get no result from it.
 */
using cyviRix.FrameworkBO.DravaTo.Models;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using Neo.Core;
using System;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public interface CyviRixlHistoryUpdateMessageCreator
    {
        void CreateMessage(ObjectContext objectContext, Guid personUid,
            MedicalHistoryUpdateDto medicalHistoryUpdate);

        UpdateValidationResult Validate(ObjectContext objectContext, MedicalHistoryUpdateDto medicalHistoryUpdate);
    }
}
