/*
 * Checks that a find table saved with no column configuration takes its columns from its lookup
 * table. The service's behavior for the table id carries a JSON column config, and the test
 * asserts that config's key, display-name and inactive columns and its column order.
 */
using System.IO;
using System.Linq;
using AppService.Core.Models.FindControl;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Newtonsoft.Json;
using Xunit;
using DynamicFindControlService = FrameworkBO.Server.FindControl.DynamicFindControlService;

namespace FrameworkBO.Tests.Resources
{
    /// <summary>
    /// A find table that stores no columns of its own gets them from the embedded Spread.xml: the key, display name and
    /// inactive columns of its lookup table.
    /// </summary>
    [Collection("Start")]
    public class FindTableSpreadColumnsResourceTests
    {
        [Fact]
        public void AFindTableWithoutColumnsTakesThoseOfItsLookupTable()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                // Only id, name and business object are set; no columns are stored, so any columns
                // found must come from elsewhere.
                var findTable = new ListFindTableFactory(context).CreateObject();
                findTable.Id = "ListAppointmentStatus";
                findTable.Name = "Appointment status";
                findTable.BusinessObject = "ListAppointmentStatus";
                context.SaveChanges();

                // A fresh context reads the saved row, and the id passed here matches
                // findTable.Id.
                var behavior = new DynamicFindControlService().GetListFindControlBehavior(new ObjectContext(), "ListAppointmentStatus");

                // ColumnsConfig is a JSON string, deserialized into the DTO before its fields are
                // checked.
                var columns = JsonConvert.DeserializeObject<FindControlColumnsConfigDto>(behavior.ColumnsConfig);
                Assert.Equal("AppointmentStatusUid", columns.PrimaryKey);
                Assert.Equal("Name", columns.PrimaryDisplayName);
                Assert.Equal("Inactive", columns.InactiveColumnName);
                // The whole sequence is compared, so both the set of columns and their order are
                // fixed.
                Assert.Equal(new[] { "AppointmentStatusUid", "Name", "ExternalID", "DisplayOrder", "Inactive" }, columns.Columns.Select(c => c.ColumnName));
                // The first column, the primary key, is hidden.
                Assert.False(columns.Columns[0].Visible);
            }
        }
    }
}
