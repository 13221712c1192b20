using System;

namespace AppService.Core.Models.Dosing
{
    public class WeightBasedDoseRange
    {
        public object HighDoseAmount { get; set; }
        public string HighDoseAmountUnits { get; set; }
        public object HighDoseForm { get; set; }
        public string HighDoseFormUnits { get; set; }
        public object LowDoseAmount { get; set; }
        public string LowDoseAmountUnits { get; set; }
        public object LowDoseForm { get; set; }
        public string LowDoseFormUnits { get; set; }
        public int MaxAgeInDays { get; set; }
        public object MaxWeightInGrams { get; set; }
        public int MinAgeInDays { get; set; }
        public object MinWeightInGrams { get; set; }
        public object NTEAmount { get; set; }
        public string NTEAmountUnits { get; set; }
        public object NTEForm { get; set; }
        public string NTEFormUnits { get; set; }
        public object NTESingleDoseAmount { get; set; }
        public string NTESingleDoseAmountUnits { get; set; }
        public Guid VariableDosingTypeUid { get; set; }
    }
}
