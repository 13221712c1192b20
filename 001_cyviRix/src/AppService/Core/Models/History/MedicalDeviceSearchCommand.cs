/*
 * Search input that names one patient and one visit by Guid.
 */
using System;

namespace AppService.Core.Models.History
{
    public class MedicalDeviceSearchCommand
    {
        public Guid PatientId { get; set; }
        public Guid VisitId { get; set; }
    }
}
