/*
 * Bundles the inputs for creating a visit procedure: a create request that starts as an empty DTO,
 * plus the current user, that user's settings and restricted visit uids, which all default to
 * null.
 */
using AppService.Core.Models.Users.Settings;
using AppService.Core.Models.VisitProcedures;
using cyviRix.Framework.Context;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Services.AucCsdm.Actions
{
    public class AucCdsmVisitCreationParameters
    {
        public VisitProcedureCreateRequestDto VisitProcedureCreateRequest { get; set; } = new VisitProcedureCreateRequestDto();

        public CurrentUserSettingsDto CurrentUserSettings { get; set; }

        public CurrentUserDto CurrentUser { get; set; }

        public IEnumerable<Guid> RestrictedVisitUids { get; set; }
    }
}
