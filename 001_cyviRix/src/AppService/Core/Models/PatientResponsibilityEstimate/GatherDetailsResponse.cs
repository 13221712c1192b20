/*
 * The procedure Guids and the provider Guid gathered for an estimate.
 */
using System;

namespace AppService.Core.Models.PatientResponsibilityEstimate
{
    public class GatherDetailsResponse
    {
        public Guid[] ProcedureIds { get; set; }
        public Guid ProviderId { get; set; }
    }
}
