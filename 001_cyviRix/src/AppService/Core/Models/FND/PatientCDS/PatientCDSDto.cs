/*
 * One CDS item for a patient: name, due date, past-due flag and date, last perform date and
 * provider, and procedures as a list of strings.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.FND.PatientCDS
{
    public class PatientCDSDto
    {
        public DateTime DueDate { get; set; }
        public bool IsPastDue { get; set; }
        public DateTime? LastPerformDate { get; set; }
        public string LastPerformProvider { get; set; }
        public string Name { get; set; }
        public DateTime? PastDueDate { get; set; }
        public List<string> Procedures { get; set; }
    }
}
