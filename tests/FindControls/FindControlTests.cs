/*
 * Checks the find-control factory against a started server. Behavior rows and find-table rows are
 * saved in one context. A factory built over a dynamic service and the server's container is then
 * asked for them under a given token type. The expected error texts come from the factory's own
 * TokenTypeError and BehaviorError helpers, so the assertions follow their wording. The dynamic
 * service is then read directly to check how a find table's column XML becomes a behavior's JSON
 * columns config.
 */
using System;
using System.IO;
using System.Linq;
using AppService.Core.Models.FindControl;
using AppService.Core.Models.Security;
using cyviRix.FrameworkBO.Util.AngularFindControl;
using FrameworkBO.Server.FindControl;
using cyviRix.FrameworkBO.Interfaces;
using DynamicFindControlService = FrameworkBO.Server.FindControl.DynamicFindControlService;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Newtonsoft.Json;
using Xunit;

namespace FrameworkBO.Tests.FindControls
{
    /// <summary>
    /// The find-control factory (the server's, which is built for both parts): a behavior is read from its table or built on the fly from an active find
    /// table, and a caller whose token type the behavior does not allow is refused.
    /// </summary>
    [Collection("Start")]
    public class FindControlTests
    {
        [Fact]
        public void BehaviorComesFromItsTableOrAFindTableAndRefusesTokenTypesItDoesNotAllow()
        {
            // The server must be running for the whole body, because each new ObjectContext and
            // the factory's container come from it.
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                var stored = new ListFindControlBehaviorFactory(context).CreateObject();
                stored.Id = "AdminOnly";
                // Only Administrator tokens are allowed here, so the User request below must be
                // refused with the token-type error.
                stored.AllowedTokenType = (short)TokenType.Administrator;
                var findTable = new ListFindTableFactory(context).CreateObject();
                findTable.Id = "ListGender";
                findTable.Name = "Gender";
                // Three columns: the first is the key, the second carries a caption, and the third
                // is named Inactive.
                findTable.Columns = "<FindColumn name='GenderUid' index='guid' visible='false' /><FindColumn name='Name' index='name' caption='Gender' width='120' />" +
                    "<FindColumn name='Inactive' index='inactive' />";
                var inactiveTable = new ListFindTableFactory(context).CreateObject();
                inactiveTable.Id = "ListOld";
                // This find table is inactive, so no behavior is built from it, and asking for
                // ListOld fails with the behavior error.
                inactiveTable.Inactive = true;
                context.SaveChanges();

                var dynamicService = new DynamicFindControlService();
                var factory = new FindControlServiceFactory(new AngularFindControlService(dynamicService), server.Container);
                IFindControlService service;
                string error;

                // TryGet reports refusal by returning false and filling error. The service out
                // value is not checked.
                Assert.False(factory.TryGet(new ObjectContext(), "AdminOnly", TokenType.User, out service, out error));
                Assert.Equal(FindControlServiceFactory.TokenTypeError("AdminOnly", TokenType.User), error);
                Assert.False(factory.TryGet(new ObjectContext(), "ListOld", TokenType.User, out service, out error));
                Assert.Equal(FindControlServiceFactory.BehaviorError("ListOld"), error);

                // ListGender has no behavior row of its own, so this behavior can only come from
                // its find table.
                var behavior = dynamicService.GetListFindControlBehavior(new ObjectContext(), "ListGender");
                Assert.True(dynamicService.IsDynamicFindControlBehavior(behavior));
                Assert.Equal("Gender", behavior.Name);
                // ColumnsConfig is JSON. Per the checks below, the first column (GenderUid)
                // becomes PrimaryKey, the second (Name) becomes PrimaryDisplayName, and the column
                // named Inactive becomes InactiveColumnName.
                var columns = JsonConvert.DeserializeObject<FindControlColumnsConfigDto>(behavior.ColumnsConfig);
                Assert.Equal("GenderUid", columns.PrimaryKey);
                Assert.Equal("Name", columns.PrimaryDisplayName);
                Assert.Equal("Inactive", columns.InactiveColumnName);
                Assert.Equal(new[] { "GenderUid", "Name", "Inactive" }, columns.Columns.Select(c => c.ColumnName));
                // The caption attribute on the Name column becomes its ColumnDisplayName.
                Assert.Equal("Gender", columns.Columns[1].ColumnDisplayName);
                // The Inactive column is kept in the list but cannot be selected.
                Assert.False(columns.Columns[2].CanSelect);
                // A behavior read from its own stored row is not dynamic, unlike the one built for
                // ListGender.
                Assert.False(dynamicService.IsDynamicFindControlBehavior(new ListFindControlBehaviorFactory(new ObjectContext()).FindFirst("Id = {0}", "AdminOnly")));
            }
        }
    }
}
