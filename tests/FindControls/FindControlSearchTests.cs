/*
 * Searches a find table through the find control factory and checks that matching works by name
 * prefix and leaves out inactive rows. The test saves a ListFindTable row describing appointment
 * statuses, with its business object type name and its columns as XML, then saves four statuses.
 * It resolves the service from a composition root that is disposed right after the search, and
 * asserts on the result kept outside that scope.
 */
using System;
using System.IO;
using System.Linq;
using AppService.Core.Models.FindControl;
using AppService.Core.Models.Security;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.FindControls
{
    /// <summary>
    /// Find controls: the find-control factory, from the start's container in a scope over its database, hands out the
    /// service for a find table's behavior, and a search through it returns the active rows whose name starts with the text typed.
    /// </summary>
    [Collection("Start")]
    public class FindControlSearchTests
    {
        [Fact]
        public void SearchReturnsTheActiveRowsWhoseNameStartsWithTheText()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                var findTable = new ListFindTableFactory(context).CreateObject();
                findTable.Id = "AppointmentStatus";
                findTable.Name = "Appointment status";
                // The business object is named by its full type name, given as a string.
                findTable.BusinessObject = "cyviRix.Prm.BusinessObject.ListAppointmentStatus";
                // The columns name the fields returned in each row; Name is the one read from the
                // result below.
                findTable.Columns = "<FindColumn name='AppointmentStatusUid' index='guid' visible='false' /><FindColumn name='Name' index='name' caption='Status' width='120' />" +
                    "<FindColumn name='Inactive' index='inactive' />";
                // Of the four statuses, one that starts with the text is inactive and one does not
                // start with it, leaving two expected matches.
                foreach (var (name, inactive) in new[] { ("Arrived", false), ("Arrived late", true), ("Booked", false), ("Arrival confirmed", false) })
                {
                    var status = new ListAppointmentStatusFactory(context).CreateObject();
                    status.Name = name;
                    status.Inactive = inactive;
                }
                context.SaveChanges();

                var search = new ObjectContext();
                CommandResult<FindControlResultDto> result;
                using (var scope = new AppServerCompositionRoot())
                {
                    scope.Initialize(server.RuntimeContext.DBConnection);
                    var service = scope.GetService<IFindControlServiceFactory>().Get(search, "AppointmentStatus", TokenType.View);
                    // Guid.Empty is passed as the second argument, and the search text is the
                    // four-letter prefix.
                    result = service.Search(search, Guid.Empty, new FindControlSearchDto { SearchText = "Arri" });
                }

                // The validation messages serve as the failure message.
                Assert.True(result.IsSuccess, result.GetValidationResultErrorMessages());
                // Names are sorted before comparing, so the expected array is alphabetical
                // regardless of the order the service returned.
                Assert.Equal(new[] { "Arrival confirmed", "Arrived" }, result.Result.Rows.Select(r => (string)r["Name"]).OrderBy(n => n));
            }
        }
    }
}
