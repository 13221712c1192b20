/*
 * Identifies a lab report by visit and laboratory Guids, plus a specimen flag.
 */
using System;

namespace AppService.Core.Models.SSRS
{
    public class LabReportRequestDto
    {
        public bool IsSpecimen { get; set; }
        public Guid LaboratoryId { get; set; }
        public Guid VisitId { get; set; }
    }
}
