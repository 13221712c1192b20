/*
 * Feeds the extractor one device-registry XML answer and one parsed-UDI XML document, then checks
 * each field it reads back. A field missing from the input comes back as text naming the element
 * path where it was looked for, not as null or an exception.
 */
using cyviRix.FrameworkBO.FND.History.MedicalDevice;
using Xunit;

namespace FrameworkBO.Tests.Charting
{
    /// <summary>
    /// UDI parsing for the implantable device history: the device registry's answer and the parsed UDI,
    /// with every missing field named by where it was expected.
    /// </summary>
    public class MedicalDeviceXmlTests
    {
        [Fact]
        public void DeviceAndUdiFieldsAreReadAndMissingOnesSayWhereTheyWereExpected()
        {
            CyviRixlDeviceXmlExtractor extractor = new MedicalDeviceXmlExtractor();
            // The registry answer has a default namespace. The device fields sit under device,
            // with the device name two levels down in gmdnTerms/gmdn, while the expiration date is
            // read from udi beside device.
            var device = extractor.GetMedicalDeviceData(
                "<gudid xmlns='http://www.fda.gov/cdrh/gudid'><device>" +
                "<brandName>CardioPace</brandName><companyName>Acme Devices</companyName>" +
                "<gmdnTerms><gmdn><gmdnPTName>Pacemaker</gmdnPTName></gmdn></gmdnTerms>" +
                "<MRISafetyStatus>MR Conditional</MRISafetyStatus></device>" +
                "<udi><expirationDate>2030-05-01</expirationDate></udi></gudid>");
            var udi = extractor.GetMedicalDeviceUniqueDeviceData(
                "<NlmMedicalDeviceUdiDto><DeviceIdentifier>08717648200274</DeviceIdentifier><LotNumber>A123</LotNumber>" +
                "<ExpirationDate>2027-01-31</ExpirationDate></NlmMedicalDeviceUdiDto>");

            Assert.Equal("Pacemaker", device.DeviceName);
            Assert.Equal("CardioPace", device.BrandName);
            Assert.Equal("Acme Devices", device.CompanyName);
            Assert.Equal("MR Conditional", device.MriSafetyStatus);
            // No versionModelNumber element is given, so the message spells the full path from the
            // gudid root, without the namespace.
            Assert.Equal("gudid.device.versionModelNumber does not exist.", device.ModelNumber);
            Assert.Equal("2030-05-01", device.ExpirationDate);
            Assert.Equal("08717648200274", udi.DeviceIdentifier);
            Assert.Equal("A123", udi.LotNumber);
            Assert.Equal("2027-01-31", udi.ExpirationDate);
            // The UDI document has no SerialNumber, so its message path starts at that document's
            // own root element.
            Assert.Equal("NlmMedicalDeviceUdiDto.SerialNumber does not exist.", udi.SerialNumber);
            // With no XML to read, the call still returns a device, and its DeviceName is null
            // rather than a does-not-exist message.
            Assert.Null(extractor.GetMedicalDeviceData("").DeviceName);
        }
    }
}
