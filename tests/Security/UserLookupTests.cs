/*
 * Seeds four ViewFindUser rows and queries them through ViewFindUserService, which maps results
 * with the ViewFindUserMapper AutoMapper profile. The test checks quick search by name, the
 * filtering of inactive users and the mapped fields of the hit.
 */
using System;
using System.IO;
using System.Linq;
using AppService.Core.Models.Users;
using AutoMapper;
using cyviRix.FrameworkBO.Mappers;
using cyviRix.FrameworkBO.ViewFindUser;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;
using ViewFindUser = cyviRix.Prm.BusinessObject.ViewFindUser;

namespace FrameworkBO.Tests.Security
{
    [Collection("Start")]
    public class UserLookupTests
    {
        [Fact]
        public void QuickSearchFindsActiveUsersByLastCommaFirstAndMapsThem()
        {
            using (ServerHost.Start(new StringWriter()))
            {
                var context = new ObjectContext();
                Guid smithUid = Guid.NewGuid();
                Add(context, smithUid, "Smith", "Joan", "dr. smith", false);
                // This row differs from the first only in Inactive, so a single hit proves
                // inactive users are filtered out.
                Add(context, Guid.NewGuid(), "Smith", "Joan", "nurse", true);
                Add(context, Guid.NewGuid(), "Smithers", "Paul", "admin", false);
                Add(context, Guid.NewGuid(), "Jones", "Joanna", "provider", false);
                context.SaveChanges();

                var mapper = new MapperConfiguration(c => c.AddProfile(new ViewFindUserMapper())).CreateMapper();
                var service = new ViewFindUserService(new AutoTypeMapper<ViewFindUser, ViewFindUserDto>(mapper));

                // The term is padded with spaces and written last name, comma, first name. This
                // call uses a sibling context, while the later calls use the seeding context.
                var found = service.Get(context.CreateSiblingContext(), " Smith, Jo ").Result.ToList();

                Assert.Single(found);
                Assert.Equal(smithUid.ToString(), found[0].Id);
                Assert.True(found[0].IsActive);
                // Type comes back with only its first letter capitalised, so dr. smith becomes Dr.
                // smith.
                Assert.Equal("Dr. smith", found[0].Type);
                // Jo matches Jones through Joanna and Smith through Joan. Paul Smith, given first
                // then last, adds Smithers through a last-name prefix. Sorted, they give Jones,
                // Smith, Smithers.
                Assert.Equal(new[] { "Jones", "Smith", "Smithers" }, service.Get(context, "Jo").Result.Concat(service.Get(context, "Paul Smith").Result).Select(u => u.LastName).OrderBy(n => n));
                // A term made only of spaces returns nothing.
                Assert.Empty(service.Get(context, "   ").Result);
            }
        }

        static void Add(ObjectContext context, Guid uid, string last, string first, string type, bool inactive)
        {
            var user = context.CreateObject<ViewFindUser>(uid);
            user.PersonUid = uid;
            user.LastName = last;
            user.FirstName = first;
            user.Type = type;
            user.Inactive = inactive;
            user.ExternalID = last.ToUpperInvariant();
        }
    }
}
