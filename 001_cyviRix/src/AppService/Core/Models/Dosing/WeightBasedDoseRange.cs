/*
 * One row of an age- and weight-bounded dosing table: low and high doses, NTE limits and a
 * single-dose NTE cap, each as an amount or a form value with its own unit string, for one
 * variable dosing type.
 */
using System;

namespace AppService.Core.Models.Dosing
{
    public class WeightBasedDoseRange
    {
        public decimal? HighDoseAmount { get; set; }
        public string HighDoseAmountUnits { get; set; }
        public decimal? HighDoseForm { get; set; }
        public string HighDoseFormUnits { get; set; }
        public decimal? LowDoseAmount { get; set; }
        public string LowDoseAmountUnits { get; set; }
        public decimal? LowDoseForm { get; set; }
        public string LowDoseFormUnits { get; set; }
        public int MaxAgeInDays { get; set; }
        /// <summary>
        /// Weight bounds are in grams and nullable, while PatientDosingDetailsDto gives weight in
        /// kilograms, so a 12.5 kg patient compares as 12500 g against these bounds.
        /// </summary>
        public int? MaxWeightInGrams { get; set; }
        public int MinAgeInDays { get; set; }
        public int? MinWeightInGrams { get; set; }
        public decimal? NTEAmount { get; set; }
        public string NTEAmountUnits { get; set; }
        public decimal? NTEForm { get; set; }
        public string NTEFormUnits { get; set; }
        public decimal? NTESingleDoseAmount { get; set; }
        public string NTESingleDoseAmountUnits { get; set; }
        public Guid VariableDosingTypeUid { get; set; }
    }
}
