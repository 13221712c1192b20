using System;
using System.Xml;
using cyviRix.FrameworkBO.Services.SendDocuments.DPN;
using cyviRix.Prm.BusinessObject;
using Xunit;

namespace FrameworkBO.Tests.Documents
{
    /// <summary>
    /// The send settings of an order action's XML (DpnSendDocumentParameters): the recipient's find-table type names
    /// who the document goes to, and a patient stays a patient recipient.
    /// </summary>
    public class SendDocumentTests
    {
        [Fact]
        public void OrderActionForAPatientSendsToThePatient()
        {
            var patient = Guid.NewGuid();
            var actionXml = new XmlDocument();
            actionXml.LoadXml("<OrderAction><SendDocumentRecipientType>cyviRix.Prm.BusinessObject.Patient</SendDocumentRecipientType>" +
                              "<SendDocumentRecipientUid>" + patient + "</SendDocumentRecipientUid></OrderAction>");

            var sendParameters = new DpnSendDocumentParameters();
            sendParameters.Parse(actionXml);

            Assert.Equal(RecordDisclosureAuditBase.RecipientTypes.Patient, sendParameters.RecipientType);
            Assert.Equal(patient, sendParameters.RecipientUid);
        }
    }
}
