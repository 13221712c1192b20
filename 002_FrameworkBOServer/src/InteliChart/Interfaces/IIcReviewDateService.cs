/*
 * Records, updates and deletes the review date tied to a payload context.
 * transactedIdentifierRequired defaults to true on every call, and recording returns a nullable
 * Guid.
 */
using FrameworkBO.Server.InteliChart.Models;
using System;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public interface IIcReviewDateService
    {
        Guid? RecordReviewDate(PayloadContext payloadContext, DateTime transmittedDateTime, bool transactedIdentifierRequired = true);
        void UpdateReviewDate(PayloadContext payloadContext, DateTime transmittedDateTime, bool transactedIdentifierRequired = true);
        void DeleteReviewDate(PayloadContext payloadContext, bool transactedIdentifierRequired = true);
    }
}
