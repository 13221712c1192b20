/*
 * Drives EligibilityRequestBenefitTracker directly with benefit lines. Each line carries a status
 * code, a service type and a coverage code. It checks which line sets the request's
 * EligibilityStatusUid. The request is tied to the subscriber through PersonInsurancePlanUid,
 * which matches an AccountInsurance row. That row's relationship has an ANSI code that each line's
 * coverage code is tested against. Statuses are found by ANSICode.
 */
using System;
using System.IO;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.X12_270_271.Eligibility;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Billing
{
    [Collection("Start")]
    public class EligibilityCoverageTests
    {
        [Fact]
        public void StatusOfTheFirstBenefitLineThatCoversTheSubscriberIsKept()
        {
            // Host output goes to a StringWriter, and the context is disposed together with the
            // host scope.
            using (ServerHost.Start(new StringWriter()))
            using (var oc = new ObjectContext())
            {
                Guid active = Guid.NewGuid(), inactive = Guid.NewGuid(), plan = Guid.NewGuid();
                new ListEligibilityStatusFactory(oc).CreateObject(active).ANSICode = "1";
                new ListEligibilityStatusFactory(oc).CreateObject(inactive).ANSICode = "6";
                ListRelationship self = new ListRelationshipFactory(oc).CreateObject();
                self.ANSICode = "18";
                // This is how the tracker finds the subscriber's relationship: through the plan
                // uid shared with the request.
                AccountInsurance insurance = new AccountInsuranceFactory(oc).CreateObject();
                insurance.PersonInsurancePlanUid = plan;
                insurance.RelationshipUid = self.ListRelationshipUid;
                // Only service types whose EligibilityStatus is true can set a status; ignored
                // leaves the flag at its default.
                ListEligibilityServiceType counts = new ListEligibilityServiceTypeFactory(oc).CreateObject();
                counts.EligibilityStatus = true;
                ListEligibilityServiceType ignored = new ListEligibilityServiceTypeFactory(oc).CreateObject();
                oc.SaveChanges();

                EligibilityRequest request = new EligibilityRequestFactory(oc).CreateObject();
                request.PersonInsurancePlanUid = plan;
                var tracker = new EligibilityRequestBenefitTracker(request);

                // The service type does not count, so nothing is set.
                tracker.EligibilityStatus("6", ignored, "IND");
                Assert.Equal(Guid.Empty, request.EligibilityStatusUid);
                // The coverage code does not cover this relationship, so the status stays empty.
                tracker.EligibilityStatus("6", counts, "SPO");
                Assert.Equal(Guid.Empty, request.EligibilityStatusUid);
                // This is the first line that counts and covers the subscriber, so it sets the
                // status.
                tracker.EligibilityStatus("1", counts, "IND");
                Assert.Equal(active, request.EligibilityStatusUid);
                // A later covering line with another status does not replace the first one.
                tracker.EligibilityStatus("6", counts, "");
                Assert.Equal(active, request.EligibilityStatusUid);

                // CalculateCoverage answers for a coverage code and relationship code pair without
                // touching the request.
                Assert.True(tracker.CalculateCoverage("FAM", "19"));
                Assert.False(tracker.CalculateCoverage("EMP", "01"));
                // Text that is not a number gives null instead of throwing.
                Assert.Null(tracker.SafeConvertDecimal("n/a"));
            }
        }

        // A benefit line for the children only doesn't cover the subscriber's spouse.
        [Fact]
        public void AChildrenOnlyLineLeavesTheSpousesStatusUnset()
        {
            using (ServerHost.Start(new StringWriter()))
            using (var oc = new ObjectContext())
            {
                Guid plan = Guid.NewGuid();
                new ListEligibilityStatusFactory(oc).CreateObject(Guid.NewGuid()).ANSICode = "1";
                ListRelationship spouse = new ListRelationshipFactory(oc).CreateObject();
                spouse.ANSICode = "01";
                AccountInsurance insurance = new AccountInsuranceFactory(oc).CreateObject();
                insurance.PersonInsurancePlanUid = plan;
                insurance.RelationshipUid = spouse.ListRelationshipUid;
                ListEligibilityServiceType counts = new ListEligibilityServiceTypeFactory(oc).CreateObject();
                counts.EligibilityStatus = true;
                oc.SaveChanges();

                EligibilityRequest request = new EligibilityRequestFactory(oc).CreateObject();
                request.PersonInsurancePlanUid = plan;
                // A line for "CHD" against a subscriber whose relationship code is "01" does not
                // set anything.
                new EligibilityRequestBenefitTracker(request).EligibilityStatus("1", counts, "CHD");

                Assert.Equal(Guid.Empty, request.EligibilityStatusUid);
            }
        }
    }
}
