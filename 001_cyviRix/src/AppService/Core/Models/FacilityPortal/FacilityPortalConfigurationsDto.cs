using System;
using System.Collections.Generic;
using AppService.Core.Models.JalvoTec;

namespace AppService.Core.Models.FacilityPortal
{
    /// <summary>
    /// The facility portal's settings as the settings screen reads and posts them.
    /// </summary>
    public class FacilityPortalConfigurationsDto
    {
        public string AllowedAttachmentExtensions { get; set; }
        public int? AttachmentNumberLimit { get; set; }
        /// <summary>In megabytes.</summary>
        public int? AttachmentSizeLimit { get; set; }
        public IEnumerable<FormattingTemplateDto> ClinicalSummaryTemplates { get; set; }
        public JalvoTecIntegrationPartnerDto JalvoTecIntegrationPartner { get; set; }
        public IEnumerable<UserAndUserGroupDto> UsersAndUserGroups { get; set; }
        public UserSettingDto UserSetting { get; set; }

        public class FormattingTemplateDto
        {
            public Guid FormattingTemplateUid { get; set; }
            public string Name { get; set; }
        }

        /// <summary>A user or user group that portal messages are routed to.</summary>
        public class UserAndUserGroupDto
        {
            public Guid Uid { get; set; }
            public string Name { get; set; }
        }

        public class UserSettingDto
        {
            public Guid UserSettingUid { get; set; }
            public string Name { get; set; }
        }
    }
}
