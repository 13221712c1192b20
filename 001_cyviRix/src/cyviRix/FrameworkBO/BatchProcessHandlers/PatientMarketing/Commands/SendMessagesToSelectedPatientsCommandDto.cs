/*
 * Carries a batch process uid and the patients to message. The patient list starts empty rather
 * than null, so a fresh instance enumerates to nothing.
 */
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.PatientMarketing.Commands
{
    public class SendMessagesToSelectedPatientsCommandDto
    {
        public SendMessagesToSelectedPatientsCommandDto()
        {
            SendMessagePatients = new List<AppService.Core.Models.BatchProcess.SendMessagePatient>();
        }

        public Guid BatchProcessUid { get; set; }
        public List<AppService.Core.Models.BatchProcess.SendMessagePatient> SendMessagePatients { get; set; }
    }
}
