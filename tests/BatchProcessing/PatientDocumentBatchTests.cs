/*
 * Tests the visit filter the patient document batch handler builds: a subclass of GenerateCCDA
 * passes parameter XML to GenerateVisitWhere, and the test checks the WHERE text it produces.
 */
using System.Text;
using System.Xml.Linq;
using FrameworkBO.BatchProcessHandlers.PatientDocuments;
using Xunit;

namespace FrameworkBO.Tests.BatchProcessing
{
    /// <summary>
    /// The patient document batch's visit filter, as its parameter controls set it.
    /// </summary>
    public class PatientDocumentBatchTests
    {
        class Handler : GenerateCCDA
        {
            public string VisitWhere(string parameters)
            {
                var where = new StringBuilder();
                // GenerateVisitWhere appends its clauses to the builder it is given, so the filter
                // is read from the builder afterwards.
                GenerateVisitWhere(XDocument.Parse(parameters), where);
                return where.ToString();
            }
        }

        [Fact]
        public void TheVisitCompletedRangeFiltersOnTheCompletedDate()
        {
            string where = new Handler().VisitWhere("<Parameters><Control Name='visitCompletedDate' StartDate='2024-03-01' EndDate='2024-03-31' /></Parameters>");

            Assert.Contains("[v].[CompletedDate] >= ", where);
            Assert.Contains("[v].[CompletedDate] <= ", where);
            // The completed-date range must not also filter on the visit date.
            Assert.DoesNotContain("[v].[VisitDate]", where);
        }
    }
}
