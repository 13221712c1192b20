using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using cyviRix.Framework.ClinicalDocument;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Util;
using FrameworkBO.Util.DirectMail;
using FrameworkBO.Util.DirectMail.Nitor;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Part4a
{
    public class DirectMessageTests
    {
        [Fact]
        public void UnstructuredAttachmentIsWrappedAsAScanDocumentCarryingTheFile()
        {
            using (ServerHost.Start(new StringWriter()))
            using (var oc = new ObjectContext())
            {
                new PracticeSettingsFactory(oc).CreateObject().InTimeZoneAdj = -5;
                var attachment = new DirectMailMessage.AttachmentData { Content = Encoding.UTF8.GetBytes("scanned letter"), ContentType = "application/pdf", FileName = "letter.pdf" };

                byte[] wrapped = new UnstructuredFileWrapper().WrapAttachment(oc, attachment);

                string xml = Encoding.UTF8.GetString(wrapped).TrimStart('\uFEFF');
                Assert.True(new ClinicalDocumentTypeChecker(xml).isScanDocument());
                Assert.False(new ClinicalDocumentTypeChecker(xml).IsCcdTypeDocument());
                var document = XDocument.Parse(xml.Substring(xml.IndexOf('<')));
                Assert.Equal("Unstructured Document Document Summary", document.Root.Elements().Single(e => e.Name.LocalName == "title").Value);
                Assert.Contains(Convert.ToBase64String(attachment.Content), document.Root.Descendants().Where(e => e.Name.LocalName == "text").Select(t => t.Value));
            }
        }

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
