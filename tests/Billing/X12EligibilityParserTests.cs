using System.Xml;
using cyviRix.Framework.X12_270_271;
using Xunit;

namespace FrameworkBO.Tests.Billing
{
    public class X12EligibilityParserTests
    {
        /// <summary>The parser for one kind of message: the 271 eligibility response (the product's kinds add their own extraction).</summary>
        private class EligibilityResponseParser : X12_Parser_V10
        {
            public EligibilityResponseParser(string message) : base(message) { }

            public override XmlDocument ExtractOriginalSegmentXML() { return getMessageAsXML(); }
        }

        private const string Response271 =
            "ISA*00*          *00*          *ZZ*SUBMITTERID    *ZZ*RECEIVERID     *231213*1200*^*00501*000000905*1*P*:~" +
            "GS*HB*SENDER*RECEIVER*20231213*1200*1*X*005010X279A1~" +
            "ST*271*0001*005010X279A1~" +
            "BHT*0022*11*REF-42*20231213*1200~" +
            "HL*1**20*1~" +
            "NM1*PR*2*ACME HEALTH*****PI*12345~" +
            "EB*1*IND*30^1**GOLD PLAN~" +
            "EB*B*IND*98***27*25~" +
            "SE*8*0001~" +
            "GE*1*1~" +
            "IEA*1*000000905~";

        // A 271 eligibility response: the interchange header gives version, control number and the acknowledgement flag;
        // segments become elements named segment-position-component, repetitions become sibling elements.
        [Fact]
        public void EligibilityResponseIsParsedIntoSegmentElements()
        {
            var parser = new EligibilityResponseParser(Response271);
            XmlDocument xml = parser.getMessageAsXML();

            Assert.Equal("X12", parser.getMessageType());
            Assert.Equal("000000905", parser.getSourceUID());
            Assert.True(parser.getAcknowledgmentRequested());
            Assert.Equal("HB", parser.getRequestType());
            Assert.Equal("REF-42", parser.getReferenceID());
            Assert.Equal("ACME HEALTH", parser.getElement("root/NM1/NM1-030/NM1-030-01").InnerText);
            Assert.Equal(2, parser.getElementCount("root/EB"));
            Assert.Equal(2, xml.SelectNodes("root/EB[1]/EB-030").Count);
            Assert.Equal("25", parser.getElement("root/EB[2]/EB-070/EB-070-01").InnerText);
            Assert.Throws<System.ApplicationException>(() => new EligibilityResponseParser("GS*HB~"));
        }

        // Asking for the document again gives the same segments, not a second copy of them.
        [Fact]
        public void TheDocumentAskedForTwiceHoldsEachSegmentOnce()
        {
            var parser = new EligibilityResponseParser(Response271);
            parser.getMessageAsXML();

            Assert.Equal(2, parser.getMessageAsXML().SelectNodes("root/EB").Count);
        }

        // The overload that gives a copy parses the message when nothing has been parsed yet.
        [Fact]
        public void TheCopyOfANewParsersDocumentHoldsTheSegments()
        {
            var parser = new EligibilityResponseParser(Response271);
            XmlDocument copy;
            parser.getMessageAsXML(true, out copy);

            Assert.Equal(2, copy.SelectNodes("root/EB").Count);
        }

        // In a version 4010 header ISA11 is the standards identifier "U", which is no repetition separator.
        [Fact]
        public void AVersion4010ValueKeepsItsLetterU()
        {
            var parser = new EligibilityResponseParser(Response271.Replace("*^*00501*", "*U*00401*").Replace("ACME HEALTH", "UNITED HEALTH"));

            Assert.Equal("UNITED HEALTH", parser.getMessageAsXML().SelectSingleNode("root/NM1/NM1-030/NM1-030-01").InnerText);
        }
    }
}
