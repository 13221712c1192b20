/*
 * Checks FncUtilities.SetDefaultPlaceTypeOfService, which fills an E/M coder DTO's place and type
 * of service from the visit's service site type. VisitAtSiteOfType links site type, service site,
 * visit and visit complexity through their Uids, so the method can walk from the complexity to the
 * site type's ANSI code. The theory seeds three ListEMServiceSite rows and checks that the site
 * type picks the place and that the new-or-established flag picks the type. The fact checks that
 * values already on the DTO are left alone.
 */
using System;
using System.IO;
using AppService.Core.Models.EMCoder;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.FNC;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Billing
{
    [Collection("Start")]
    public class VisitCodingTests
    {
        static VisitComplexity VisitAtSiteOfType(ObjectContext oc, string ansiCode)
        {
            ListServiceSiteType siteType = new ListServiceSiteTypeFactory(oc).CreateObject();
            siteType.ANSICode = ansiCode;
            ListServiceSite site = new ListServiceSiteFactory(oc).CreateObject();
            site.ServiceSiteTypeUid = siteType.ListServiceSiteTypeUid;
            Visit visit = new VisitFactory(oc).CreateObject();
            visit.ServiceSiteUid = site.ServiceSiteUid;
            VisitComplexity complexity = new VisitComplexityFactory(oc).CreateObject();
            complexity.VisitUid = visit.VisitUid;
            return complexity;
        }

        /// <summary>
        /// Worked cases: a site type coded "2" yields place 1, the place stored on the "02" row. It
        /// yields type 1 for a new patient and 2 for an established one, while that row stores 7.
        /// Code "31" yields type 4 where its row stores 8. Only "99" returns the row's own type 12.
        /// </summary>
        [Theory]
        [InlineData("2", true, 1, 1)]
        [InlineData("2", false, 1, 2)]
        [InlineData("31", true, 6, 4)]
        [InlineData("99", true, 3, 12)]
        public void PlaceOfServiceComesFromTheSiteTypeAndTypeOfServiceFromNewOrEstablished(string ansiCode, bool isNewPatient, int place, int type)
        {
            using (ServerHost.Start(new StringWriter()))
            using (var oc = new ObjectContext())
            {
                foreach (var row in new[] { new[] { "02", "1", "7" }, new[] { "31", "6", "8" }, new[] { "99", "3", "12" } })
                {
                    ListEMServiceSite site = new ListEMServiceSiteFactory(oc).CreateObject();
                    site.ANSICode = row[0];
                    site.PlaceOfService = int.Parse(row[1]);
                    site.TypeOfService = int.Parse(row[2]);
                    // Every row carries detail 5, so the last assertion shows the detail is filled
                    // whichever row matches.
                    site.PlaceOfServiceDetail = 5;
                }
                VisitComplexity complexity = VisitAtSiteOfType(oc, ansiCode);
                // The seeds must be saved before the call, because the method looks up the
                // ListEMServiceSite rows itself.
                oc.SaveChanges();
                var result = new EMCoderVisitComplexityDto();

                FncUtilities.SetDefaultPlaceTypeOfService(complexity, result, isNewPatient);

                Assert.Equal(place, result.PlaceOfService);
                Assert.Equal(type, result.TypeOfService);
                Assert.Equal(5, result.PlaceOfServiceDetail);
            }
        }

        [Fact]
        public void APlaceOfServiceAlreadyChosenIsKept()
        {
            using (ServerHost.Start(new StringWriter()))
            using (var oc = new ObjectContext())
            {
                // No ListEMServiceSite rows are seeded and nothing is saved here. The outcome
                // depends only on the values already set on the DTO.
                VisitComplexity complexity = VisitAtSiteOfType(oc, "2");
                var result = new EMCoderVisitComplexityDto { PlaceOfService = 7, TypeOfService = 19 };

                // 7 and 19 differ from anything the site type could give, so the assertions show
                // the call left both preset values in place.
                FncUtilities.SetDefaultPlaceTypeOfService(complexity, result, true);

                Assert.Equal(7, result.PlaceOfService);
                Assert.Equal(19, result.TypeOfService);
            }
        }
    }
}
