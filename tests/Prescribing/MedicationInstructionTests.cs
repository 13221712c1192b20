/*
 * Checks how the container's drug utility turns a medication sig and its detail lines into
 * instruction text. A helper builds a sig whose two detail lines are created out of display order,
 * so the text shows it follows DisplayOrder rather than creation order. When both line quantities
 * are whole numbers they are summed into one total after the lines. When one is not a number, each
 * line carries its own quantity and no total appears. Refills stay on the lines in the summed
 * case, and a length argument cuts the text.
 */
using System.IO;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Prescribing
{
    /// <summary>
    /// Medication instruction text (IDrugCommonUtility from the start's container): one line per sig line in display
    /// order, the whole-number quantities summed into a total (else each line keeps its own), the dispense-as-written
    /// flag after them, and a text cut to the length asked for.
    /// </summary>
    [Collection("Start")]
    public class MedicationInstructionTests
    {
        [Fact]
        public void SigLinesGiveOneInstructionWithTheirTotalQuantityOrEachLinesOwn()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                // "10" and "5" are whole numbers, so the expected total is 10 + 5 = 15.
                MedicationSIG summed = Sig(context, "10", "5");
                // "ten" does not read as a number, so this sig keeps a quantity on each line and
                // shows no total.
                MedicationSIG unsummed = Sig(context, "10", "ten");
                var utility = server.Container.GetInstance<IDrugCommonUtility>();

                string text = utility.GetMedicationInstruction(summed, 0);
                string each = utility.GetMedicationInstruction(unsummed, 0);
                // A limit of 20 gives the first 17 characters of the name plus "...", 20
                // characters in all; the limit 0 above leaves the text whole.
                string cut = utility.GetMedicationInstruction(summed, 20);

                // Lines are joined by "\n\r", newline before carriage return, and the DAW flag
                // from DispenseAsWritten follows the total after a semicolon.
                Assert.Equal("Amoxicillin 500 mg; take 2 tabs today\n\rAmoxicillin 500 mg; then 1 tab daily\n\rTotal Quantity: 15; DAW", text);
                Assert.Contains("take 2 tabs today; Qty: 10", each);
                Assert.Contains("then 1 tab daily; Qty: ten", each);
                Assert.DoesNotContain("Total Quantity", each);
                Assert.Equal("Amoxicillin 500 m...", cut);
            }
        }

        [Fact]
        public void RefillsStayOnTheLinesWhenTheirQuantitiesAreSummed()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                MedicationSIG sig = Sig(new ObjectContext(), "10", "5");
                // The refill count is set on the sig itself, yet the assertion finds it on the
                // first line's text, next to its direction.
                sig.RefillQuantity = 2;

                string text = server.Container.GetInstance<IDrugCommonUtility>().GetMedicationInstruction(sig, 0);

                Assert.Contains("take 2 tabs today; Refills: 2", text);
                Assert.Contains("Total Quantity: 15", text);
            }
        }

        /// <summary>
        /// Nothing is saved here; the second line is created before the first, so any ordering in
        /// the output must come from DisplayOrder.
        /// </summary>
        static MedicationSIG Sig(ObjectContext context, string firstQuantity, string secondQuantity)
        {
            MedicationSIG sig = new MedicationSIGFactory(context).CreateObject();
            sig.Name = "Amoxicillin 500 mg";
            sig.DispenseAsWritten = true;
            Line(context, sig, 2, "then 1 tab daily", secondQuantity);
            Line(context, sig, 1, "take 2 tabs today", firstQuantity);
            return sig;
        }

        static void Line(ObjectContext context, MedicationSIG sig, int order, string direction, string quantity)
        {
            SIGDetail detail = new SIGDetailFactory(context).CreateObject();
            // The detail is tied to its sig only through MedicationSIGUid; it is never added to a
            // collection on the sig.
            detail.MedicationSIGUid = sig.MedicationSIGUid;
            detail.DisplayOrder = order;
            detail.Direction = direction;
            detail.Quantity = quantity;
        }
    }
}
