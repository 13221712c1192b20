/*
 * Medication action list entry: Guid, external ID, name, notes and an integer DisplayOrder.
 */
using System;

namespace AppService.Core.Models.Lists.Medications
{
    public class MedicationActionDto
    {
        public int DisplayOrder { get; set; }
        public string ExternalID { get; set; }
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Notes { get; set; }
    }
}
