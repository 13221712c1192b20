/*
 * Exercises the macro-group find control through the composition root's container. Each test first
 * stores a behavior row for FcMacroGroupService with FindControlBehaviorRows.Add. It then resolves
 * the service by the id "MacroGroups" under a User token and casts it to FindControlBaseService,
 * which exposes the create, read and update calls. Create and update take a JObject built from
 * FcMacroGroupDto and write into the context passed in, so the test saves that context itself
 * before reading back. Reads use fresh contexts so they see stored rows, not objects still held in
 * memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppService.Core.Models.FindControl;
using AppService.Core.Models.Security;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Tests.Host;
using FrameworkBO.Server.FindControl;
using Neo.Core;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FrameworkBO.Tests.FindControls
{
    /// <summary>
    /// The macro-group find control (FcMacroGroupService, named by its behavior row and made by the start's find-control
    /// factory) keeps a group's rights through the macro-group security service: a group created without rights gets the
    /// default row (everyone, all allowed); an update changes the rows it names and adds the new ones, a user group's
    /// uid stored as a group.
    /// </summary>
    [Collection("Start")]
    public class MacroGroupSecurityTests
    {
        [Fact]
        public void CreatingAGroupAddsTheDefaultRightAndUpdatingSavesTheRowsSent()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                // The scope needs the server's connection before the factory can be resolved from
                // it.
                scope.Initialize(server.RuntimeContext.DBConnection);
                var context = new ObjectContext();
                // The behavior row ties the id to the service type, the ListMacroGroup table, its
                // key MacroGroupUid and its display column Name.
                FindControlBehaviorRows.Add<FcMacroGroupService>(context, "MacroGroups", "Macro Groups", nameof(ListMacroGroup), nameof(ListMacroGroup.MacroGroupUid), nameof(ListMacroGroup.Name));
                // The user group is saved now, so its uid can be sent as a security row in the
                // update below.
                var userGroup = new ListUserGroupFactory(context).CreateObject(Guid.NewGuid());
                context.SaveChanges();

                var service = (FindControlBaseService)scope.GetService<IFindControlServiceFactory>().Get(new ObjectContext(), "MacroGroups", TokenType.User);
                var dto = new FcMacroGroupDto { Name = "Cardiology", RelMacroGroupSecurityList = new List<FcMacroGroupDto.RelMacroGroupSecurityDto>() };
                var createContext = new ObjectContext();
                // The security list is empty on create, so the service must add the default row
                // itself.
                var created = service.CreateItem(createContext, JObject.FromObject(dto));
                Assert.True(created.IsSuccess);
                // CreateItem wrote into createContext but did not save it, so the rows exist in
                // the store only after this call.
                createContext.SaveChanges();

                // The created result carries the new group's key under "Pk".
                var groupUid = (Guid)created.Result["Pk"];
                var check = new ObjectContext();
                var group = new ListMacroGroupFactory(check).FindObject(groupUid);
                Assert.Equal("Cardiology", group.Name);
                Assert.Equal(2, group.UserDefined);
                // Single asserts there is exactly one security row: the default one.
                var standard = new RelMacroGroupSecurityFactory(check).Find("MacroGroupUid = {0}", groupUid).Single();
                Assert.True(standard.NewAllowed && standard.ModifyAllowed && standard.DeleteAllowed);
                Assert.Equal(Guid.Empty, standard.UserUid);
                // Both the user uid and the user group uid are Guid.Empty, which is the default
                // row's "everyone" form.
                Assert.Equal(Guid.Empty, standard.UserGroupUid);

                dto.Id = groupUid;
                dto.Name = "Cardiology notes";
                // The first row names the existing default row by its uid and sends only
                // ModifyAllowed, so its New and Delete rights must turn off. The second row has no
                // MacroGroupSecurityUid, so it is added. Its uid goes in UserOrUserGroupUid.
                dto.RelMacroGroupSecurityList = new List<FcMacroGroupDto.RelMacroGroupSecurityDto>
                {
                    new FcMacroGroupDto.RelMacroGroupSecurityDto { MacroGroupSecurityUid = standard.MacroGroupSecurityUid.ToString(), MacroGroupUid = groupUid.ToString(), ModifyAllowed = true },
                    new FcMacroGroupDto.RelMacroGroupSecurityDto { UserOrUserGroupUid = userGroup.ListUserGroupUid.ToString(), NewAllowed = true, UserDefined = true }
                };
                var updateContext = new ObjectContext();
                // The update is written into updateContext and saved on the next line, just as
                // with create.
                Assert.True(service.UpdateItem(updateContext, groupUid, JObject.FromObject(dto)).IsSuccess);
                updateContext.SaveChanges();

                check = new ObjectContext();
                Assert.Equal("Cardiology notes", new ListMacroGroupFactory(check).FindObject(groupUid).Name);
                var rows = new RelMacroGroupSecurityFactory(check).Find("MacroGroupUid = {0}", groupUid).ToList();
                // There are two rows, not three: the row sent with its uid was changed in place
                // rather than duplicated.
                Assert.Equal(2, rows.Count);
                var updated = rows.Single(r => r.MacroGroupSecurityUid == standard.MacroGroupSecurityUid);
                Assert.False(updated.NewAllowed || updated.DeleteAllowed);
                Assert.True(updated.ModifyAllowed);
                var added = rows.Single(r => r.MacroGroupSecurityUid != standard.MacroGroupSecurityUid);
                // The uid sent in UserOrUserGroupUid was a user group's, so it is stored as
                // UserGroupUid, and UserUid stays empty.
                Assert.Equal(userGroup.ListUserGroupUid, added.UserGroupUid);
                Assert.Equal(Guid.Empty, added.UserUid);
                Assert.True(added.NewAllowed && added.UserDefined);
                // GetItem returns the group with its security rows under
                // RelMacroGroupSecurityList, which must list both rows.
                var read = service.GetItem(check, groupUid).Result;
                Assert.Equal(2, read["RelMacroGroupSecurityList"].Count());
            }
        }

        [Fact]
        public void ReadingAGroupThatDoesNotExistFails()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);
                var context = new ObjectContext();
                FindControlBehaviorRows.Add<FcMacroGroupService>(context, "MacroGroups", "Macro Groups", nameof(ListMacroGroup), nameof(ListMacroGroup.MacroGroupUid), nameof(ListMacroGroup.Name));
                context.SaveChanges();

                var service = (FindControlBaseService)scope.GetService<IFindControlServiceFactory>().Get(new ObjectContext(), "MacroGroups", TokenType.User);
                // A random uid matches no group, so reading it gives a failed result.
                Assert.False(service.GetItem(new ObjectContext(), Guid.NewGuid()).IsSuccess);
            }
        }

        [Fact]
        public void AValidationConfigWithoutColumnRulesStillRequiresTheName()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);
                var context = new ObjectContext();
                FindControlBehaviorRows.Add<FcMacroGroupService>(context, "MacroGroups", "Macro Groups", nameof(ListMacroGroup), nameof(ListMacroGroup.MacroGroupUid), nameof(ListMacroGroup.Name));
                context.SaveChanges();
                // The behavior's ValidationConfig is replaced with an empty JSON object that has
                // no column rules. It is saved before the service is resolved, so the service
                // reads it.
                new ListFindControlBehaviorFactory(context).FindFirst("Id = {0}", "MacroGroups").ValidationConfig = "{}";
                context.SaveChanges();

                var service = (FindControlBaseService)scope.GetService<IFindControlServiceFactory>().Get(new ObjectContext(), "MacroGroups", TokenType.User);
                // The name is empty, which must still be refused under the empty validation
                // config.
                var dto = new FcMacroGroupDto { Name = "", RelMacroGroupSecurityList = new List<FcMacroGroupDto.RelMacroGroupSecurityDto>() };
                var created = service.CreateItem(new ObjectContext(), JObject.FromObject(dto));
                Assert.False(created.IsSuccess);
                // The failure comes back as validation messages on the result, not as an
                // exception.
                Assert.Contains("Field 'Name' is required", created.GetValidationResultErrorMessages());
            }
        }
    }
}
