/*
 * Identifies one batch process detail by Guid for messaging a patient.
 */
using System;

namespace AppService.Core.Models.BatchProcess
{
    public class SendMessagePatient
    {
        public Guid BatchProcessDetailUid { get; set; }
    }
}
