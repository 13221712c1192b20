/*
 * Tests chart document parsing. ClinicalDocumentType.DetermineDocumentTypeFromXml classifies a
 * document by its templateId roots and extensions or by its body. ChartDocument.LoadChartDocument
 * creates the matching IChartDocument, and the QRDA one reads its fields through the XPath mapping
 * stored on the ListRuleMeasure row with QRDA_DOCUMENTTYPEUID. ChartDocumentHistoryProblemCommon
 * sorts imported problems by date and prints them. Document and Problem build the test XML in the
 * HL7 v3 namespace.
 */
using System.IO;
using System.Linq;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Util.Cat1Config;
using FrameworkBO.Util.ChartDocParsing;
using FrameworkBO.Util.ClincalDocument.ClinicalInformationReconciliation.ChartDocument;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Interoperability
{
    /// <summary>
    /// Joins the "Start" collection because two tests start the server.
    /// </summary>
    [Collection("Start")]
    public class ChartDocumentTests
    {
        /// <summary>
        /// The default namespace of every test document. The mapping's df: paths match only if df
        /// resolves to it.
        /// </summary>
        const string Ns = "urn:hl7-org:v3";

        // The problem section of a quality report, as the document type's field mapping reads it.
        const string QrdaMapping =
            "<FieldMapping>" +
            "<Document SectionIdentifier='/df:ClinicalDocument'><Field NodeName='df:title' DestinationObjectProperty='Title'/></Document>" +
            "<Problem SectionIdentifier=\"//df:section[df:code/@code='11450-4']\" SectionChildren='df:entry'>" +
            "<Field NodeName='.//df:observation/df:value' NodeAttributeName='displayName' DestinationObjectProperty='Description'/>" +
            "<Field NodeName='.//df:observation/df:effectiveTime/df:low' NodeAttributeName='value' DestinationObjectProperty='StartDateString'/>" +
            "<Field NodeName='.//df:observation/df:value' DataType='CodedValue' DestinationObjectProperty='Problem'><CodedValue Code='code' CodeSystemIdentifier='codeSystem' DisplayName='displayName'/></Field>" +
            "<Field NodeName='.//df:observation/df:statusCode' DataType='CodedValue' DestinationObjectProperty='Status'><CodedValue Code='code'/></Field>" +
            "</Problem></FieldMapping>";

        /// <summary>
        /// Places the template ids before the title, inside the namespaced root.
        /// </summary>
        static string Document(string templateIds, string body)
        {
            return "<ClinicalDocument xmlns='" + Ns + "'>" + templateIds + "<title>Quality report</title>" + body + "</ClinicalDocument>";
        }

        /// <summary>
        /// Builds one problem entry with a fixed status code. A null displayName leaves that
        /// attribute out.
        /// </summary>
        static string Problem(string code, string displayName, string onset)
        {
            return "<entry><act><entryRelationship><observation><statusCode code='55561003'/><effectiveTime><low value='" + onset + "'/></effectiveTime>" +
                   "<value code='" + code + "' codeSystem='2.16.840.1.113883.6.90'" + (displayName == null ? "" : " displayName='" + displayName + "'") + "/>" +
                   "</observation></entryRelationship></act></entry>";
        }

        [Fact]
        public void ImportedQualityReportGivesItsProblemsThroughTheTypesFieldMapping()
        {
            using (ServerHost.Start(new StringWriter()))
            {
                using (var oc = new ObjectContext())
                {
                    // The mapping is saved and its context disposed before loading, so
                    // LoadChartDocument reads it from the store.
                    new ListRuleMeasureFactory(oc).CreateObject(ClinicalDocumentType.QRDA_DOCUMENTTYPEUID).Cat1_CompleteChartFieldMapping = QrdaMapping;
                    oc.SaveChanges();
                }
                string xml = Document("<templateId root='2.16.840.1.113883.10.20.24.1.1'/>",
                    "<component><structuredBody><component><section><code code='11450-4'/>" +
                    Problem("E11.9", "Type 2 diabetes mellitus", "20200305") + Problem("I10", null, "20190101") +
                    "</section></component></structuredBody></component>");

                using (var oc = new ObjectContext())
                {
                    IChartDocument chart = ChartDocument.LoadChartDocument(oc, xml);

                    Assert.IsType<QRDA>(chart);
                    Assert.Equal("Quality report", chart.GetDocumentInformation(oc).Title);
                    var problem = Assert.Single(chart.GetProblemList(oc));
                    Assert.Equal("Type 2 diabetes mellitus", problem.Description);
                    Assert.Equal("E11.9", problem.Problem.Code);
                    Assert.Equal("2.16.840.1.113883.6.90", problem.Problem.CodeSystemIdentifier);
                    Assert.Equal("55561003", problem.Status.Code);
                    // StartDateString "20200305" is read as year, month, day: 5 March 2020.
                    Assert.Equal(new System.DateTime(2020, 3, 5), problem.StartDate);
                }
            }
        }

        /// <summary>
        /// The first two cases share a root, and the extension alone separates USCDI from plain
        /// C-CDA.
        /// </summary>
        [Theory]
        [InlineData("<templateId root='2.16.840.1.113883.10.20.22.1.2' extension='2015-08-01'/>", XMLChartDocumentType.USCDI_CCD)]
        [InlineData("<templateId root='2.16.840.1.113883.10.20.22.1.2'/>", XMLChartDocumentType.CCDA_CCD)]
        [InlineData("<templateId root='2.16.840.1.113883.3.88.11.32.1'/>", XMLChartDocumentType.C32_CCD)]
        [InlineData("<templateId root='2.16.840.1.113883.10.20.22.1.15'/>", XMLChartDocumentType.CAREPLAN)]
        [InlineData("<component><nonXMLBody/></component>", XMLChartDocumentType.SCAN)]
        [InlineData("", XMLChartDocumentType.UNKNOWN)]
        public void DocumentKindComesFromTheTemplateIds(string header, XMLChartDocumentType expected)
        {
            Assert.Equal(expected, ClinicalDocumentType.DetermineDocumentTypeFromXml(Document(header, "")));
        }

        [Fact]
        public void NonXmlAndContinuityOfCareRecordsAreNoChartDocuments()
        {
            // Text that is not XML gives UNKNOWN instead of an exception.
            Assert.Equal(XMLChartDocumentType.UNKNOWN, ClinicalDocumentType.DetermineDocumentTypeFromXml("not xml"));
            Assert.Equal(XMLChartDocumentType.CCR, ClinicalDocumentType.DetermineDocumentTypeFromXml("<ContinuityOfCareRecord xmlns='urn:astm-org:CCR'/>"));
            // A CCR is recognised as such, yet loading it returns null. A null context is passed
            // and accepted here.
            Assert.Null(ChartDocument.LoadChartDocument(null, "<ContinuityOfCareRecord xmlns='urn:astm-org:CCR'/>"));
        }

        [Fact]
        public void ImportedProblemsSortNewestFirstAndUndatedFirst()
        {
            // Wraps a bare ChartDocument_Problem with null as the second argument, so no stored
            // row is involved.
            ChartDocumentHistoryProblemCommon Imported(string description, string onset)
            {
                return new ChartDocumentHistoryProblemCommon(new ChartDocument_Problem { Description = description, StartDateString = onset }, null);
            }
            // Three onsets: 2018, none and 2020.
            var items = new[] { Imported("Asthma", "20180101"), Imported("Hypertension", ""), Imported("Diabetes", "20200305") }.ToList();

            items.Sort((a, b) => a.CompareByDate(b));

            // The undated problem comes first, then newest to oldest: 2020 before 2018.
            Assert.Equal(new[] { "Hypertension", "Diabetes", "Asthma" }, items.Select(i => i.Problem.Description));
            // The text is the description, two spaces, then "Start [" with the short date and
            // short time in the current culture. The time of a date-only onset is midnight.
            Assert.Equal("Diabetes  Start [" + new System.DateTime(2020, 3, 5).ToShortDateString() + " " + new System.DateTime(2020, 3, 5).ToShortTimeString() + "]", items[1].GetAsTextString());
        }
    }
}
