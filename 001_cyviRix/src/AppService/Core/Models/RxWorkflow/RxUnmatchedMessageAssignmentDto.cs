/*
 * Assigns one message to one patient through their Guid ids.
 */
using System;

namespace AppService.Core.Models.RxWorkflow
{
    public class RxUnmatchedMessageAssignmentDto
    {
        public Guid MessageUid { get; set; }
        public Guid PatientUid { get; set; }
    }
}
