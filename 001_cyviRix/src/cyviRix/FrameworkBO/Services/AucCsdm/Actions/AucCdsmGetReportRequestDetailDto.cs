/*
 * Bundles a report request with the current user, their settings and the visits they may not see,
 * so all of it travels as one argument.
 */
using AppService.Core.Models.AucCdsm;
using AppService.Core.Models.Users.Settings;
using AppService.Core.Models.VisitProcedures;
using FluentValidation;
using cyviRix.Framework.Context;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Services.AucCsdm.Actions
{
    public class AucCdsmGetReportRequestDetailDto
    {
        public AucCdsmGetReportRequestDto AucCdsmGetReportRequest { get; set; }        
        public CurrentUserDto CurrentUser { get; set; }
        public CurrentUserSettingsDto CurrentUserSettings { get; set; }
        public IEnumerable<Guid> RestrictedVisitUids { get; set; }

        /// <summary>
        /// Each property starts as an empty instance, so a default object passes the detail
        /// validator's NotNull rules unless a caller sets a property to null.
        /// </summary>
        public AucCdsmGetReportRequestDetailDto()
        {
            AucCdsmGetReportRequest = new AucCdsmGetReportRequestDto();
            CurrentUser = new CurrentUserDto();
            CurrentUserSettings = new CurrentUserSettingsDto();
            RestrictedVisitUids = new List<Guid>();
        }
    }
}
