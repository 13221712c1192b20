/*
 * Links one person's web login, by user name and full name, to a patient program, with a web
 * access flag.
 */
using System;

namespace AppService.Core.Models.FindControl
{
    public class FcRelPatientProgramPersonWebDto
    {
        public string FullName { get; set; }
        public bool PatientWebAccess { get; set; }
        public Guid PersonUid { get; set; }
        public Guid RelPatientProgramPersonWebUid { get; set; }
        public string UserName { get; set; }
    }
}
