using System;
using System.Globalization;
using System.Threading;
using cyviRix.FrameworkBO.Util.Survey;
using Xunit;

namespace FrameworkBO.Tests.PatientPortal
{
    /// <summary>
    /// The survey import's date check: a date the current culture reads is valid inside the SQL Server datetime range.
    /// </summary>
    public class SurveyUtilsTests
    {
        [Fact]
        public void AValidDateIsAcceptedUnderADayFirstCulture()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
            try
            {
                var utils = new SurveyUtils(null);
                Assert.True(utils.IsValidDate("25/12/2020"));
                Assert.False(utils.IsValidDate("25/12/1700"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
