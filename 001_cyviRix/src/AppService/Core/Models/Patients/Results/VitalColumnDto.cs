/*
 * One grid column: a name, a non-nullable observation time and the observation order id.
 */
using System;

namespace AppService.Core.Models.Patients.Results
{
    public class VitalColumnDto
    {
        public string Name { get; set; }
        public DateTime ObservationDateTime { get; set; }
        public Guid ObservationOrderId { get; set; }
    }
}
