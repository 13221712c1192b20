using System;
using System.IO;
using System.Linq;
using System.Threading;
using cyviRix.Framework.Exceptions;
using cyviRix.FrameworkBO.BatchProcessHandlers.BehavioralHealth;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Part5
{
    [Collection("Start")]
    public class BehavioralHealthBatchDetailTests
    {
        // A behavioral-health message batch gets one detail per chosen active patient (an inactive one only when the
        // batch asks for them), each naming its patient; a batch whose choice matches nobody is refused.
        [Fact]
        public void EachChosenActivePatientGetsADetailAndAnEmptyChoiceIsRefused()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                Person ada = NewPatient(context, "Lovelace, Ada", false);
                Person inactive = NewPatient(context, "Babbage, Charles", true);
                BatchProcess batch = new BatchProcessFactory(context).CreateObject();
                batch.Parameters = "<Parameters><Control Name='findPatients' Guid='" + ada.PersonUid + ";" + inactive.PersonUid + "' /></Parameters>";
                BatchProcess nobody = new BatchProcessFactory(context).CreateObject();
                nobody.Parameters = "<Parameters><Control Name='findPatients' Guid='" + inactive.PersonUid + "' /></Parameters>";
                context.SaveChanges();
                var handler = new BehavioralHealthBatchProcessHandler();

                handler.GenerateBatchProcessDetail(batch, Guid.NewGuid(), CancellationToken.None);
                Assert.Throws<BatchProcessException>(() => handler.GenerateBatchProcessDetail(nobody, Guid.NewGuid(), CancellationToken.None));

                var check = new ObjectContext();
                BatchProcessDetail detail = new BatchProcessDetailFactory(check).Find("BatchProcessUid = {0}", batch.BatchProcessUid).Single();
                Assert.Equal(ada.PersonUid, detail.Uid);
                Assert.True(handler.GenerateDetailInfo(detail));
                Assert.Contains("Lovelace, Ada", detail.DetailXml);
            }
        }

        static Person NewPatient(ObjectContext context, string name, bool inactive)
        {
            Person person = new PersonFactory(context).CreateObject();
            person.FullName = name;
            Patient patient = new PatientFactory(context).CreateObject();
            patient.PersonUid = person.PersonUid;
            patient.Inactive = inactive;
            return person;
        }
    }
}
