/*
 * Patient facts for dose checks: age in days, plus optional height in centimetres and weight in
 * kilograms, each with the date it was measured.
 */
using System;

namespace AppService.Core.Models.Dosing
{
    public class PatientDosingDetailsDto
    {
        public int AgeInDays { get; set; }
        public double? HeightInCm { get; set; }
        public DateTime? HeightPerformedDate { get; set; }
        public double? WeightInKg { get; set; }
        public DateTime? WeightPerformedDate { get; set; }
    }
}
