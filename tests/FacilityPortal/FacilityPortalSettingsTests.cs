/*
 * Posts facility portal settings through IFacilityPortalSettingsService from the host's container
 * and reads them back. The first post runs before any product parameter rows exist and must fail.
 * The test then saves the five parameter rows by their system Uids, plus an integration partner in
 * test mode with a root URL per mode and a facility portal endpoint. It posts again, saves, and
 * reads the DTO through a new context. The readback checks each posted value, that the
 * never-posted number limit stays null, and the partner's licence flag, mode and combined URL.
 */
using System;
using System.IO;
using System.Linq;
using AppService.Core.Models.FacilityPortal;
using cyviRix.FrameworkBO.Interfaces.FacilityPortal;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.FacilityPortal
{
    /// <summary>
    /// Facility portal settings through the start's container: what is posted into the product parameters reads
    /// back, a missing parameter row refuses the post, and the JalvoTec partner's URL follows its mode while it
    /// stays unlicensed without its asset in the registration licence.
    /// </summary>
    [Collection("Start")]
    public class FacilityPortalSettingsTests
    {
        [Fact]
        public void PostedSettingsReadBackAndJalvoTecIsUnlicensedWithoutItsAsset()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            {
                // This service comes straight from host.Container, unlike the send tests, which
                // resolve theirs from an AppServerCompositionRoot.
                var service = host.Container.GetInstance<IFacilityPortalSettingsService>();
                var dto = new FacilityPortalConfigurationsDto
                {
                    UserSetting = new FacilityPortalConfigurationsDto.UserSettingDto { UserSettingUid = Guid.NewGuid(), Name = "Nurses" },
                    UsersAndUserGroups = new[] { new FacilityPortalConfigurationsDto.UserAndUserGroupDto { Uid = Guid.NewGuid(), Name = "Front desk" } },
                    AllowedAttachmentExtensions = "pdf,jpg",
                    AttachmentSizeLimit = 10
                };
                // Nothing has been saved yet, so the post is refused with the user setting's
                // missing-row error.
                Assert.Equal("List Product Parameter entry for user setting does not exist.", service.PostFacilityPortalConfiguration(new ObjectContext(), dto).GetFirstError());

                var context = new ObjectContext();
                foreach (Guid uid in new[] { SystemGuid.ProductParameter_FacilityPortal_UserSetting, SystemGuid.ProductParameter_FacilityPortal_UserAndUserGroup,
                    SystemGuid.ProductParameter_FacilityPortal_AllowedAttachmentExtensions, SystemGuid.ProductParameter_FacilityPortal_AttachmentSizeLimit,
                    SystemGuid.ProductParameter_FacilityPortal_AttachmentNumberLimit })
                {
                    // The five rows are created under their system Uids; until they exist, the
                    // post fails as above.
                    new ListProductParameterFactory(context).CreateObject(uid).IntegerValue = 3;
                }
                // The partner is created through context.CreateObject<T> under its fixed Uid
                // rather than through a factory.
                var partner = context.CreateObject<ListIntegrationPartner>(SystemGuid.ListIntegrationPartnerJalvoTecUid);
                // TestMode is expected to pick the Test root URL, which the readback reports as
                // its mode and URL.
                partner.TestMode = true;
                partner.ProductCode = "JALVOTEC";
                // The test root ends with a slash and the endpoint starts with one, yet the
                // expected URL has a single slash at the join.
                partner.AdditionalOutboundXML = "<Settings><RootUrl Mode=\"Production\">https://127.0.0.1/live</RootUrl><RootUrl Mode=\"Test\">https://127.0.0.1/test/</RootUrl>"
                    + "<Endpoint Type=\"FacilityPortal\">/facility</Endpoint></Settings>";
                context.SaveChanges();

                var post = new ObjectContext();
                // The post's changes are saved through the same context it was given, before the
                // read.
                Assert.True(service.PostFacilityPortalConfiguration(post, dto).Result);
                post.SaveChanges();
                var read = service.GetFacilityPortalConfigurationDto(new ObjectContext()).Result;

                Assert.Equal(dto.UserSetting.UserSettingUid, read.UserSetting.UserSettingUid);
                Assert.Equal(new[] { "Front desk" }, read.UsersAndUserGroups.Select(u => u.Name));
                Assert.Equal(dto.UsersAndUserGroups.First().Uid, read.UsersAndUserGroups.First().Uid);
                Assert.Equal("pdf,jpg", read.AllowedAttachmentExtensions);
                Assert.Equal(10, read.AttachmentSizeLimit);
                // No number limit was posted, so it reads back null.
                Assert.Null(read.AttachmentNumberLimit);
                Assert.False(read.JalvoTecIntegrationPartner.IsLicensed);
                Assert.Equal("Test", read.JalvoTecIntegrationPartner.Mode);
                Assert.Equal("https://127.0.0.1/test/facility", read.JalvoTecIntegrationPartner.Url);
            }
        }
    }
}
