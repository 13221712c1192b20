/*
 * Checks FacilityPortalMessageService's default urgency and the input checks in CreateMessage.
 * Setup saves a sender person, a patient tied to a person, and two message sub types: one under
 * the facility portal message type and one under a random type. It also saves two urgencies that
 * are both flagged default, one of them inactive. The create delegate fills a fixed DTO and varies
 * only the user, sub type and recipients, returning the first error; each case breaks one input
 * while the others stay valid. Finally the test expects that no Message row was written.
 */
using System;
using System.IO;
using AppService.Core.Models.FacilityPortal;
using cyviRix.FrameworkBO.FacilityPortal;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.FacilityPortal
{
    /// <summary>
    /// Facility-portal messages: a new message gets the active default urgency, and one that names no sender, a
    /// sub type of another message type or no recipients is refused before anything is written.
    /// </summary>
    [Collection("Start")]
    public class FacilityPortalMessageTests
    {
        [Fact]
        public void MessageInputIsCheckedAndTheActiveDefaultUrgencyIsUsed()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                var sender = new PersonFactory(context).CreateObject();
                var patient = new PatientFactory(context).CreateObject();
                // The DTO's PatientId is this person's Uid, not the Patient row's own Uid.
                patient.PersonUid = new PersonFactory(context).CreateObject().PersonUid;
                var portalSubType = new ListMessageSubTypeFactory(context).CreateObject();
                portalSubType.MessageTypeUid = SystemGuid.FacilityPortalMessageType;
                portalSubType.Name = "Medication question";
                var otherSubType = new ListMessageSubTypeFactory(context).CreateObject();
                otherSubType.MessageTypeUid = Guid.NewGuid();
                var urgencies = new ListMessageUrgencyFactory(context);
                var retired = urgencies.CreateObject();
                retired.IsDefault = true;
                retired.Inactive = true;
                // Both urgencies are default, and only this active one is expected back, so the
                // inactive flag decides between them.
                var routine = urgencies.CreateObject();
                routine.IsDefault = true;
                context.SaveChanges();

                var service = new FacilityPortalMessageService();
                // The call gets its own new context, and Result is read straight from the command
                // result.
                Assert.Equal(routine.MessageUrgencyUid, service.GetDefaultMessageUrgency(new ObjectContext()).Result);

                Func<Guid, Guid, Guid[], string> create = (user, subType, to) => service.CreateMessage(new ObjectContext(), user, new CreateFacilityPortalMessageDto
                {
                    MessageSubTypeId = subType,
                    PatientId = patient.PersonUid,
                    Subject = "Refill",
                    Body = "Please renew the prescription.",
                    ToUserAndUserGroupIds = to
                }).GetFirstError();

                // A random user Uid matches no saved person, which produces the user error.
                Assert.Equal("CurrentUserId is not valid.", create(Guid.NewGuid(), portalSubType.MessageSubTypeUid, new[] { Guid.NewGuid() }));
                // The sender is valid here, so the error can come only from the sub type belonging
                // to another message type.
                Assert.Equal("MessageType is not valid.", create(sender.PersonUid, otherSubType.MessageSubTypeUid, new[] { Guid.NewGuid() }));
                // An empty array, not null, is what gets reported as not initialized.
                Assert.Equal("ToUserAndUserGroupIds has not been initialized.", create(sender.PersonUid, portalSubType.MessageSubTypeUid, new Guid[0]));
                Assert.Empty(new MessageFactory(new ObjectContext()).FindAllObjects());
            }
        }
    }
}
