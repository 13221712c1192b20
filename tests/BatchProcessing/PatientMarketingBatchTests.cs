/*
 * Checks that the patient marketing batch handler turns a batch's parameter XML into send
 * settings, writes each detail's XML from the person it targets, and stages a send on the running
 * server. One context holds a person, a batch and a detail that points at both. The batch's
 * Parameters are rebuilt between calls, so the same handler is asked about three channels.
 */
using System;
using System.IO;
using System.Threading;
using cyviRix.FrameworkBO.BatchProcessHandlers.PatientMarketing;
using cyviRix.FrameworkBO.Services.BatchProcessing.Models;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.BatchProcessing
{
    /// <summary>
    /// The patient marketing batch handler: what a batch sends comes from its parameter controls, and each
    /// detail records the patient it goes to.
    /// </summary>
    [Collection("Start")]
    public class PatientMarketingBatchTests
    {
        /// <summary>
        /// Builds the parameter XML: a group control, a template control with the template's guid
        /// and name, one control named by channel and set to true, and a subject control only when
        /// subject is not null.
        /// </summary>
        static string Parameters(string channel, string subject)
        {
            return "<Parameters><Control Name='groupDocument' />" +
                "<Control Name='findNotificationFormattingTemplate' Guid='0f6b8f2e-3b7c-4a55-9d0e-2f1d3c4b5a69' Value='Flu shot reminder' />" +
                "<Control Name='" + channel + "' Value='true' />" +
                (subject == null ? "" : "<Control Name='textEmailSubject' Value='" + subject + "' />") +
                "</Parameters>";
        }

        [Fact]
        public void SendParametersComeFromTheBatchControlsAndEachDetailNamesItsPatient()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                var person = new PersonFactory(context).CreateObject();
                person.FirstName = "Ada";
                person.LastName = "Lovelace";
                person.FullName = "Lovelace, Ada";
                var batch = new BatchProcessFactory(context).CreateObject();
                batch.Parameters = Parameters("radioNotificationTypeAll", "Your flu shot");
                var detail = new BatchProcessDetailFactory(context).CreateObject();
                detail.BatchProcessUid = batch.BatchProcessUid;
                // The detail's Uid is the person's uid, and GenerateDetailInfo takes the uid and
                // full name it writes into DetailXml from that person.
                detail.Uid = person.PersonUid;
                var handler = new PatientMarketingBatchProcessHandler();

                var send = handler.GetSendParameters(batch);
                Assert.True(send.SendAsEmailAllowed);
                Assert.True(send.SendAsTextAllowed);
                Assert.Equal("Your flu shot", send.EmailSubject);
                Assert.Equal(new Guid("0f6b8f2e-3b7c-4a55-9d0e-2f1d3c4b5a69"), send.FormattingTemplateId.Uid);
                Assert.Equal("Flu shot reminder", send.FormattingTemplateId.Name);

                // Text only with no subject just turns email off, while email only with no subject
                // makes GetSendParameters throw.
                batch.Parameters = Parameters("radioNotificationOnlyTextOnly", null);
                Assert.False(handler.GetSendParameters(batch).SendAsEmailAllowed);
                batch.Parameters = Parameters("radioNotificationTypeEmailOnly", null);
                Assert.Throws<InvalidOperationException>(() => handler.GetSendParameters(batch));

                Assert.True(handler.GenerateDetailInfo(detail));
                Assert.Contains(person.PersonUid.ToString(), detail.DetailXml);
                Assert.Contains(person.FullName, detail.DetailXml);

                // staging a send builds its command in the start's container (one detail repository answers its interface)
                context.SaveChanges();
                var staged = handler.StagingBatchProcessDetail(server.RuntimeContext.DBConnection,
                    new BatchProcessStagingRequest { Action = "Send Notifications", BatchProcessUid = batch.BatchProcessUid }, CancellationToken.None);
                // The staging result message is passed as the assertion message, so a failure
                // shows why staging failed.
                Assert.True(staged.IsSuccess, staged.ResultMessage);
            }
        }
    }
}
