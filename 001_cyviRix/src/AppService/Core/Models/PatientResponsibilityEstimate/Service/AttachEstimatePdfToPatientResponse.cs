/*
 * A success flag and the Guid of the newly created attachment.
 */
using System;

namespace AppService.Core.Models.PatientResponsibilityEstimate.Service
{
    public class AttachEstimatePdfToPatientResponse
    {
        public Guid NewAttachmentUid { get; set; }
        public bool Success { get; set; }
    }
}
