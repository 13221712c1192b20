using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Rx;
using cyviRix.Prm.BusinessObject;
using Xunit;

namespace FrameworkBO.Tests.Part4a
{
    /// <summary>
    /// The dosing calculator's warning for a prescribed amount and frequency against the drug's dose range: below
    /// or above the daily range (with the range in the text), then a frequency over the maximum; none within range.
    /// </summary>
    public class DoseRangeTests
    {
        static NDD_DoseRangeChecking TabletRange()
        {
            return new NDD_DoseRangeChecking
            {
                Ingredient_StrengthNull = 250,
                AdjustedLowDoseNull = 500,
                AdjustedHighDoseNull = 1500,
                RangeLowDoseNull = 500,
                RangeLowDoseUnits = "mg/day",
                RangeHighDoseNull = 1500,
                RangeHighDoseUnits = "mg/day",
                HighFrequencyNull = 3
            };
        }

        [Fact]
        public void TheDailyDoseIsCheckedAgainstTheRangeThenTheFrequency()
        {
            IRxDosingService dosing = new RxDosingService();
            var range = TabletRange();

            Assert.Equal(string.Empty, dosing.GetMaxMinWarningMsg(1, 3, 10, range));
            Assert.StartsWith("The dosing is less than the recommended daily dosing; 500.00 mg/day - 1500.00 mg/day", dosing.GetMaxMinWarningMsg(1, 1, 10, range));
            Assert.StartsWith("The dosing is greater than the recommended daily dosing; 500.00 mg/day - 1500.00 mg/day", dosing.GetMaxMinWarningMsg(4, 3, 10, range));
            Assert.StartsWith("Prescribed frequency of administration per day is greater", dosing.GetMaxMinWarningMsg(1, 4, 10, range));
            Assert.Equal(string.Empty, dosing.GetMaxMinWarningMsg(1, 3, 10, null));
        }
    }
}
