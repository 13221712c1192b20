/*
 * Runs the container's drug screening service over hand-built parameters. Two helpers build drug
 * items and screening parameters. A user-defined new drug, no options and no medications are each
 * answered from the parameters alone. Two database drugs instead make the service query the drug
 * database, and the store's NotSupportedException propagates to the test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AppService.Core.Models.Medication;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Util.RxFDB;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Prescribing
{
    /// <summary>
    /// Drug screening of a new medication against the patient's list, through the screening service the registries
    /// name for IDrugScreeningService (from the start's container): what the parameters decide is answered here, the drug database (SQL Server)
    /// is reached through the store, which refuses it by name.
    /// </summary>
    [Collection("Start")]
    public class DrugScreeningTests
    {
        /// <summary>
        /// GCNSeqNo is derived from the id, so 1001 gives 10010; the tests mark user-defined drugs
        /// with userDefined 1 and MEDID 0.
        /// </summary>
        static DrugItem Drug(string name, int medId, short userDefined = 0)
        {
            return new DrugItem { Name = name, MEDID = medId, GCNSeqNo = medId * 10, UserDefined = userDefined };
        }

        /// <summary>
        /// Allergy and diagnosis lists are empty and the patient id is new, so only the drug list
        /// and the new drug vary; the screening option keeps its default unless a test sets it.
        /// </summary>
        static DrugScreeningParameters NewRx(DrugItem newDrug, params DrugItem[] current)
        {
            return new DrugScreeningParameters
            {
                NewDrugItem = newDrug,
                DrugList = new List<DrugItem>(current),
                AllergyList = new List<DrugAllergyItem>(),
                DiagnosisList = new List<DrugDiagnosisItem>(),
                PatientUid = Guid.NewGuid()
            };
        }

        [Fact]
        public void AUserDefinedNewMedicationIsReportedAsNotScreenableAndWarns()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var screening = server.Container.GetInstance<IDrugScreeningService>();
                // The new drug is user-defined, so the status is a warning with no interactions;
                // the plain-text message quotes the drug's name, and the RTF output is a single
                // braced RTF group.
                var result = screening.PerformDrugScreening(new ObjectContext(), NewRx(Drug("Grandma's tonic", 0, 1), Drug("Lisinopril 10 MG Oral Tablet", 1001)));

                Assert.Equal(ScreeningStatus.Warning, result.Status);
                Assert.True(result.ProspectiveDrugIsUserDefined);
                Assert.Null(result.Interactions);
                Assert.Contains("Drug screening cannot be performed when adding the user defined medication \"Grandma's tonic\"", result.PlainTextResults);
                Assert.StartsWith("{\\rtf1", result.RTFResults);
                Assert.EndsWith("}", result.RTFResults.TrimEnd());
            }
        }

        [Fact]
        public void WithoutOptionsOrMedicationsTheScreeningSaysWhyItRanNoTest()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var screening = server.Container.GetInstance<IDrugScreeningService>();
                var noOptions = NewRx(Drug("Lisinopril 10 MG Oral Tablet", 1001));
                noOptions.DrugScreeningOption = DrugScreeningOption.NoScreening;
                Assert.StartsWith("None of the drug screening options have been selected.\r\n", screening.PerformDrugScreening(new ObjectContext(), noOptions).PlainTextResults);

                // With no new drug and an empty list, both the error code and the message report
                // that there is nothing to screen.
                var nothing = screening.PerformDrugScreening(new ObjectContext(), NewRx(null));
                Assert.Equal(DrugScreeningError.NoMedicationsToScreen, nothing.Error);
                Assert.StartsWith("The patient does not have any active medications to screen.", nothing.PlainTextResults);

                // Only the user-defined medications of the list are left: they are listed, the rest has nothing to screen.
                var onlyUserDefined = screening.PerformDrugScreening(new ObjectContext(), NewRx(null, Drug("Herbal tea", 0, 1), Drug("Fish oil", 0, 1)));
                // The status is still a warning, and the user-defined names are listed in the
                // order given and joined with "and" in the text.
                Assert.Equal(ScreeningStatus.Warning, onlyUserDefined.Status);
                Assert.Equal(new[] { "Herbal tea", "Fish oil" }, onlyUserDefined.WarnUserDefinedMedications);
                Assert.Contains("The following medications were not included in any drug screening test: Herbal tea and Fish oil.", onlyUserDefined.PlainTextResults);
            }
        }

        [Fact]
        public void ScreeningTwoDatabaseDrugsAsksTheDrugDatabaseWhichTheStoreRefusesByName()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                // Two drugs that are not user-defined force a query of the drug database; the
                // store throws NotSupportedException, and the test pins the refused object's name
                // in its message.
                var error = Assert.Throws<NotSupportedException>(() => server.Container.GetInstance<IDrugScreeningService>().PerformDrugScreening(new ObjectContext(),
                    NewRx(Drug("Warfarin 5 MG Oral Tablet", 2002), Drug("Aspirin 81 MG Oral Tablet", 3003))));
                Assert.Contains("NDD_VersionDisclaimer", error.Message);
            }
        }
    }
}
