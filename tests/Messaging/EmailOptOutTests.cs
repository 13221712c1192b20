using System.IO;
using cyviRix.FrameworkBO.Util.Email;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Messaging
{
    /// <summary>
    /// E-mail opt-outs, through the utility the start's container hands out: the unsubscribe link's access code and the
    /// address both find the stored opt-out; an unknown one is none, and none is made unless asked.
    /// </summary>
    [Collection("Start")]
    public class EmailOptOutTests
    {
        [Fact]
        public void TheAccessCodeAndTheAddressFindTheStoredOptOut()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                var optOut = new OptOutFactory(context).CreateObject();
                optOut.EmailAddress = "ann@example.org";
                optOut.AccessCode = "K7Q2";
                context.SaveChanges();
                var utility = server.Container.GetInstance<IEmailOptOutUtility>();

                var byCode = utility.GetEmailOptOutFromAccessCode(new ObjectContext(), "K7Q2");
                var byAddress = utility.GetEmailOptOutFromEmailAddress(new ObjectContext(), "ann@example.org", true);

                Assert.Equal("ann@example.org", byCode.EmailAddress);
                Assert.Equal("K7Q2", byAddress.AccessCode);
                Assert.Null(utility.GetEmailOptOutFromAccessCode(new ObjectContext(), "ZZZZ"));
                Assert.Null(utility.GetEmailOptOutFromEmailAddress(new ObjectContext(), "bob@example.org", false));
            }
        }
    }
}
