using System.IO;
using System.Xml.Serialization;
using Surescripts.RFS;
using Xunit;

namespace FrameworkBO.Tests.Part1
{
    public class SurescriptsMessageTests
    {
        // A benefit response as the formulary and benefit check reads it: one requested drug priced at one pharmacy.
        [Fact]
        public void BenefitResponseMessageRoundTripsThroughItsElementNames()
        {
            var coverage = new BenefitResponslanleRiationRequestedInformationPatientSpecificPricingCoverages
            {
                Pharmacy = new Pharmacy { BusinessName = "Main St Pharmacy", PharmacyType = PharmacyType1.Item90DayAtRetail, PharmacyTypeSpecified = true },
                PricingCoverage = new PricingCoverageFactors
                {
                    EstimatedPatientPayAmount = "12.50",
                    DrugStatus = new PricingCoverageFactorsDrugStatus { DrugStatusCode = DrugStatusCode.CoveredWithRestrictions },
                    PriorAuthRequired = BooleanCode.Y,
                    PriorAuthRequiredSpecified = true,
                },
            };
            var message = new MessageType
            {
                TransactionDomain = TransactionDomainVersionQualifierCode.SCRIPT,
                Header = new HeaderType { MessageID = "M-1" },
                Body = new BodyType
                {
                    Item = new BenefitResponse
                    {
                        Response = new BenefitResponseType { ReasonCode = new[] { ReasonCode20.NotProcessed } },
                        MedicationRequestedInformation = new[]
                        {
                            new BenefitResponslanleRiationRequestedInformation
                            {
                                MedicationRequested = new PrescribedMedicationBenefitCheckDrugOnly
                                {
                                    DrugDescription = "Lisinopril 10 MG Oral Tablet",
                                    DrugCoded = new DrugCoded1 { ProductCode = new ProductCode { Code = "00093711101", Qualifier = "ND" } },
                                    Quantity = new Quantity { Value = "30", CodeListQualifier = QuantityCodeListQualifierCode.Item87, QuantityUnitOfMeasure = new NCICode { Code = "C48542" } },
                                },
                                PatientSpecificPricingCoverages = new[] { coverage },
                            },
                        },
                    },
                },
            };

            var serializer = new XmlSerializer(typeof(MessageType));
            var writer = new StringWriter();
            serializer.Serialize(writer, message);
            string xml = writer.ToString();

            Assert.Contains("<Message ", xml);
            Assert.Contains("TransactionDomain=\"SCRIPT\"", xml);
            Assert.Contains("<BenefitResponse ", xml);
            Assert.Contains(">90DayAtRetail</PharmacyType>", xml);
            Assert.Contains(">87</CodeListQualifier>", xml);

            var back = (MessageType)serializer.Deserialize(new StringReader(xml));
            var response = Assert.IsType<BenefitResponse>(back.Body.Item);
            Assert.Equal(ReasonCode20.NotProcessed, Assert.Single(response.Response.ReasonCode));
            var requested = Assert.Single(response.MedicationRequestedInformation);
            Assert.Equal("00093711101", requested.MedicationRequested.DrugCoded.ProductCode.Code);
            Assert.Equal(QuantityCodeListQualifierCode.Item87, requested.MedicationRequested.Quantity.CodeListQualifier);
            var priced = Assert.Single(requested.PatientSpecificPricingCoverages);
            Assert.Equal(PharmacyType1.Item90DayAtRetail, priced.Pharmacy.PharmacyType);
            Assert.Equal(DrugStatusCode.CoveredWithRestrictions, priced.PricingCoverage.DrugStatus.DrugStatusCode);
            Assert.Equal("12.50", priced.PricingCoverage.EstimatedPatientPayAmount);
        }
    }
}
