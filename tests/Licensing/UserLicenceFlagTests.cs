using System;
using System.IO;
using AppService.Caching.InMemory;
using cyviRix.Framework.Util;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Server.Interfaces.UserSettings;
using Xunit;

namespace FrameworkBO.Tests.Licensing
{
    /// <summary>
    /// The licences the client reads from the user's settings before the work behind them: the dosing calculator's dose
    /// range warning behind FDB dosing (asset DRGINT2, Licenses.HasFdbDosing) and the IMO problem search in the
    /// terminology service's sessions behind IMO diagnosis (asset CODES, Licenses.HasImoDiagnosis). On a database without
    /// a licence the server's licence load is refused and the user is licensed for neither. Behind the check the client
    /// calls the server's dosing service as it is, as the first test does (the problem search:
    /// ClaimStatusTerminologyAndTableChangeTests): the daily dose against the range (with the range in the text), then a
    /// frequency over the maximum; none within range.
    /// </summary>
    [Collection("Start")]
    public class UserLicenceFlagTests
    {
        [Fact]
        public void TheDailyDoseIsCheckedAgainstTheRangeThenTheFrequency()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);
                var dosing = scope.GetService<IRxDosingService>();
                var range = new NDD_DoseRangeChecking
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

                Assert.Equal(string.Empty, dosing.GetMaxMinWarningMsg(1, 3, 10, range));
                Assert.StartsWith("The dosing is less than the recommended daily dosing; 500.00 mg/day - 1500.00 mg/day", dosing.GetMaxMinWarningMsg(1, 1, 10, range));
                Assert.StartsWith("The dosing is greater than the recommended daily dosing; 500.00 mg/day - 1500.00 mg/day", dosing.GetMaxMinWarningMsg(4, 3, 10, range));
                Assert.StartsWith("Prescribed frequency of administration per day is greater", dosing.GetMaxMinWarningMsg(1, 4, 10, range));
                Assert.Equal(string.Empty, dosing.GetMaxMinWarningMsg(1, 3, 10, null));
            }
        }

        [Fact]
        public void AMillilitreDailyDoseCountsTheFrequencyAndAMissingStrengthStillGivesTheMilligrams()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);
                var dosing = scope.GetService<IRxDosingService>();
                // 250 mg per 5 ml: 10 ml three times a day is 1500 mg a day.
                var liquid = new NDD_DoseRangeChecking
                {
                    Ingredient_StrengthNull = 250,
                    Ingredient_VolumeNull = 5,
                    Ingredient_Volume_UOM_Abbr = "ml",
                    AdjustedLowDoseNull = 500,
                    AdjustedHighDoseNull = 1000,
                    RangeLowDoseNull = 500,
                    RangeLowDoseUnits = "mg/day",
                    RangeHighDoseNull = 1000,
                    RangeHighDoseUnits = "mg/day"
                };

                Assert.StartsWith("The dosing is greater than the recommended daily dosing", dosing.GetMaxMinWarningMsg(10, 3, 10, liquid));
                Assert.Equal("Milligram(s) single dose 100", dosing.CalculateDosingInformation(new NDD_DoseRangeChecking(), 1, 100));
            }
        }

        [Fact]
        public void DoseRangeAndImoProblemSearchAreNotLicensedWithoutALicence()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);
                // The user's settings document as the settings repository keeps it (reading it needs SQL Server), with no licence.
                Guid userUid = Guid.NewGuid();
                var document = new PartialThreadSafeXmlDocument(null);
                document.LoadXml("<CurrentUser><Properties><PersonUid>" + userUid + "</PersonUid></Properties></CurrentUser>");
                scope.GetService<IDralanoCache>().Add("prmCurrentUserXml:" + userUid, (document, DateTime.Now, DateTime.Now));
                var user = scope.GetService<IPrmCurrentUserSettingsRepository>();
                Assert.True(user.Init(userUid));
                string message;
                Assert.False(user.ReloadLicense(out message));
                Assert.Equal("The database is not licensed", message);

                // The checks the user's settings map into Licenses.HasFdbDosing and HasImoDiagnosis (the rest of those
                // settings needs SQL Server).
                Assert.False(user.HasLicense("DRGINT2"));
                Assert.False(user.HasLicense("CODES"));
            }
        }
    }
}
