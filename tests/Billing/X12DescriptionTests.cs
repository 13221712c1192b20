/*
 * Checks that X12CodeToDescription, built with a null argument, turns eligibility and
 * insurance-type codes into readable descriptions. An unknown code such as "ZZ" is returned
 * unchanged, and a null code gives null.
 */
using FrameworkBO.Util;
using Xunit;

namespace FrameworkBO.Tests.Billing
{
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
