using System;
using System.Xml.Linq;
using FrameworkBO.Util;
using FrameworkBO.Util.DirectMail;
using Xunit;

namespace FrameworkBO.Tests.Part4a
{
    public class DirectMessageTests
    {
        [Fact]
        public void QueuedMessageControlXmlCarriesRecipientsKeysAndAttachments()
        {
            var message = new DirectMailMessage("dr.b@direct.example.org", "dr.a@direct.example.org", false) { Subject = "Referral" };
            message.Recipients.Add("clinic@direct.example.org");
            message.AddIdentifers(new DirectMailMessage.IdentifierData { TransmissionConfigurationUid = Guid.NewGuid() });
            message.AddBodyData("See attached.", "text/plain");
            message.AddAttachment(new DirectMailMessage.AttachmentData { FileName = "ccd.xml", ContentType = "application/xml", Content = new byte[] { 1, 2, 3 } });

            XElement xml = DirectMailMessage.ToXmlElement(message);

            Assert.Equal("dr.b@direct.example.org,clinic@direct.example.org", xml.Element("To").Value);
            Assert.Equal("dr.b@direct.example.org; clinic@direct.example.org", DirectMailMessage.BuildRecipientList(message, false));
            Assert.Equal(message.Identifier.TransmissionConfigurationUid.ToString(), xml.Element("Identifiers").Element("TransmissionConfigurationUid").Value);
            Assert.Equal("AQID", xml.Element("Attachments").Element("Attachment").Value);
            Assert.Null(xml.Element("PasswordOfFromEmail"));
        }
    }

    public class X12DescriptionTests
    {
        [Fact]
        public void EligibilityCodesReadAsTheirDescriptionsAndUnknownCodesStay()
        {
            var descriptions = new X12CodeToDescription(null);

            Assert.Equal("Active Coverage", descriptions.GetEligibilityOrBenefitInfoDescription("1"));
            Assert.Equal("Health Maintenance Organization (HMO)", descriptions.GetInsuranceTypeDescription("HM"));
            Assert.Equal("Medicare Part B", descriptions.GetInsuranceTypeDescription("MB"));
            Assert.Equal("ZZ", descriptions.GetInsuranceTypeDescription("ZZ"));
            Assert.Null(descriptions.GetInsuranceTypeDescription(null));
        }
    }
}
