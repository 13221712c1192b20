/*
 * Identifies a patient to delete by a single person id.
 */
using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class Patient_Delete_OutOfDate_DTO
    {
        public Guid PersonUid { get; set; }
    }
}
