/*
 * Carries one observation for display: a single Result value, a Trend array of values of the same
 * type, an optional Goal, units, perform date, an abnormal flag code, and flags marking vitals or
 * blood pressure.
 */
using System;
using AppService.Core.Models.FND.FndPatientCarePlan;

namespace AppService.Core.Models.FND.DST
{
    public class DstObservationDto
    {
        public string AbnormalFlagCode { get; set; }
        public FndObservationGoalDto Goal { get; set; }
        public bool IsBloodPressure { get; set; }
        public bool IsVitals { get; set; }
        public string ObservationName { get; set; }
        public DateTime PerformDate { get; set; }
        public Guid Pk { get; set; }
        public DstObservationValueDto Result { get; set; }
        public DstObservationValueDto[] Trend { get; set; }
        public string UnitOfMeasure { get; set; }
    }
}
