/*
 * Exercises RelPatientProgramPersonWebRepository over one person and program pair. A link is
 * created and saved in one context; a second context then lists it, disables it and calls
 * CreateActivateRelationship again. The test expects the same RelPatientProgramPersonWebUid each
 * time, so reactivating reuses the row instead of adding another.
 */
using System;
using System.IO;
using System.Linq;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Util.FacilityPortal;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.FacilityPortal
{
    [Collection("Start")]
    public class FacilityPortalProgramLinkTests
    {
        // A facility-portal user's link to a patient program: a disabled link leaves his programs, and activating it
        // again reuses the same link.
        [Fact]
        public void ADisabledProgramLinkIsHiddenAndActivatingItAgainReusesIt()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                // Both Uids are random; no person or program rows are created, and the link only
                // stores the two Uids.
                Guid personUid = Guid.NewGuid(), programUid = Guid.NewGuid();
                Guid linkUid;
                using (var oc = new ObjectContext())
                {
                    linkUid = new RelPatientProgramPersonWebRepository(oc).CreateActivateRelationship(personUid, programUid).RelPatientProgramPersonWebUid;
                    // The link Uid is kept outside the using block so later reads can be compared
                    // against it.
                    oc.SaveChanges();
                }
                using (var oc = new ObjectContext())
                {
                    var links = new RelPatientProgramPersonWebRepository(oc);
                    Assert.Equal(linkUid, links.Get(personUid).Single().RelPatientProgramPersonWebUid);
                    links.DisableRelationship(personUid, programUid);
                    oc.SaveChanges();
                    // Get runs after SaveChanges, and the later reactivation returns the same Uid,
                    // so the disabled link is filtered from Get while its row is kept.
                    Assert.Empty(links.Get(personUid));

                    Assert.Equal(linkUid, links.CreateActivateRelationship(personUid, programUid).RelPatientProgramPersonWebUid);
                    oc.SaveChanges();
                    Assert.Equal(linkUid, links.Get(personUid).Single().RelPatientProgramPersonWebUid);
                }
            }
        }
    }
}
