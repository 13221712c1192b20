/*
 * Builds one user's access control XML from fresh ids and checks how SecurityAccessControl reads
 * it: function checks by their Id, the audit row a denied validation leaves in the store, and a
 * message's permission mask. Both tests run inside ServerHost.Start, which the using block
 * disposes when the test ends.
 */
using System;
using System.IO;
using System.Linq;
using cyviRix.Framework.Context;
using cyviRix.Framework.Exceptions;
using cyviRix.FrameworkBO;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Security
{
    /// <summary>
    /// Permissions from a user's access control XML: security ids, a denied function audited in the store,
    /// and a message's permission gathered from the users and groups it is assigned to.
    /// </summary>
    [Collection("Start")]
    public class SecurityAccessControlTests
    {
        /// <summary>
        /// Fresh ids on every run keep the XML from matching anything already in the store. Being
        /// static readonly, they are shared by both tests and by AccessXml.
        /// </summary>
        static readonly Guid EditVisit = Guid.NewGuid(), DeleteVisit = Guid.NewGuid(), Nurses = Guid.NewGuid(), Doctors = Guid.NewGuid();
        static readonly Guid User = Guid.NewGuid();

        static string AccessXml()
        {
            // The first two ac rows are function permissions, and the security section's s rows
            // give their SecurityUid the names editvisit and deletevisit. The last two rows carry
            // the message security id and are tied to a group through ParentObjectUid.
            return "<securityaccesscontrol UserUid='" + User + "' UserName='jdoe'>" +
                "<accesscontrol>" +
                "<ac ObjectUid='" + EditVisit + "' ParentObjectUid='" + Guid.Empty + "' SecurityUid='" + EditVisit + "' Permission='9' />" +
                "<ac ObjectUid='" + DeleteVisit + "' ParentObjectUid='" + Guid.Empty + "' SecurityUid='" + DeleteVisit + "' Permission='8' />" +
                "<ac ObjectUid='" + Guid.NewGuid() + "' ParentObjectUid='" + Nurses + "' SecurityUid='" + SystemGuid.MessageSecurityUid + "' Permission='2' />" +
                "<ac ObjectUid='" + Guid.NewGuid() + "' ParentObjectUid='" + Doctors + "' SecurityUid='" + SystemGuid.MessageSecurityUid + "' Permission='16' />" +
                "</accesscontrol>" +
                "<security><s Id='editvisit' SecurityUid='" + EditVisit + "' Name='Edit Visit' /><s Id='deletevisit' SecurityUid='" + DeleteVisit + "' Name='Delete Visit' /></security>" +
                "</securityaccesscontrol>";
        }

        [Fact]
        public void AllowedFunctionsPassAndADeniedOneIsAuditedAndThrows()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var sac = new SecurityAccessControl(AccessXml());

                // The lookup ignores case, so EditVisit finds the editvisit entry. A name missing
                // from the security section gives false rather than throwing.
                Assert.True(sac.IsSecurityAllowed("EditVisit"));
                Assert.False(sac.IsSecurityAllowed("DeleteVisit"));
                Assert.False(sac.IsSecurityAllowed("unknown"));
                // The test expects this semicolon-separated list to pass even though deletevisit
                // alone is denied, so one allowed function in the list is enough.
                sac.ValidateAllowAccess("deletevisit;editvisit", new DBContext("127.0.0.1", "cyviRix"));

                var denied = Assert.Throws<AccessDenied>(() => sac.ValidateAllowAccess("deletevisit", new DBContext("127.0.0.1", "cyviRix")));
                Assert.Contains("deletevisit", denied.Message);
                // Single also shows that the earlier passing validation wrote no audit row and
                // only the denial did.
                var audit = new AuditFactory(new ObjectContext()).FindAllObjects().Single();
                Assert.Equal("User jdoe access denied to deletevisit", audit.Description);
                Assert.Equal(User, audit.UserUid);
            }
        }

        [Fact]
        public void MessagePermissionJoinsTheAssignedGroupsAndTheOptionalBitForEveryone()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                var message = new MessageFactory(context).CreateObject();
                // The message is assigned to Nurses and to the Everyone group but not to Doctors,
                // so the Doctors row's 16 must stay out of the mask.
                foreach (var group in new[] { Nurses, SystemGuid.Everyone })
                {
                    var messageUser = new MessageUserFactory(context).CreateObject();
                    messageUser.MessageUid = message.MessageUid;
                    messageUser.UserGroupUid = group;
                }

                var mask = new SecurityAccessControl(AccessXml()).GetMessagePermission(message);

                // The Nurses row's 2 joined with 128 gives 130. The value 128 appears nowhere in
                // the XML, so it comes from the Everyone assignment itself.
                Assert.Equal(2 | 128, mask.Mask);
            }
        }
    }
}
