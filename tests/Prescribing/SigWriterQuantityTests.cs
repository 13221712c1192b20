using System;
using System.IO;
using AppService.Core.Models.Lists.Medications;
using AppService.Core.Models.Medication;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using FrameworkBO.Host;
using Xunit;

namespace FrameworkBO.Tests.Prescribing
{
    /// <summary>
    /// The sig writer through the start's container: the quantity to dispense is the dose (a fraction too) times the
    /// doses of all days, whole doses rounded up; refills stretch the stop date over every fill.
    /// </summary>
    [Collection("Start")]
    public class SigWriterQuantityTests
    {
        [Fact]
        public void QuantityCoversEveryDoseAndRefillsMoveTheStopDate()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(host.RuntimeContext.DBConnection);
                var sigWriter = scope.GetService<ISigwriterService>();
                var sig = new SigwriterResultsDto
                {
                    Instruction = new SigwriterResultsDto.InstructionDto
                    {
                        DosageQuantity = "1/2",
                        Frequency = new MedicationFrequencyDto { DosesPerDay = 2.5m },
                        Days = 7,
                        StartDate = new DateTime(2024, 1, 1)
                    }
                };

                Assert.Equal(9m, sigWriter.GetTotalQuantity(sig));
                sigWriter.UpdateRefillQuantity(sig, 2);
                Assert.Equal(2, sig.RefillQuantity);
                Assert.Equal(new DateTime(2024, 1, 21), sig.Instruction.StopDate);
            }
        }
    }
}
