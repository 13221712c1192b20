/*
 * Bundles the inputs for adding an assessment procedure: the current user and their settings, the
 * visit, the form layout id, and the AllowMulti flag.
 */
using cyviRix.Framework.Context;
using System;
using AppService.Core.Models.Users.Settings;
using cyviRix.Prm.BusinessObject;

namespace AppService.Core.Models.FND.VisitAssessment
{
    public class AddAssessmentProcedureParams
    {
        public bool AllowMulti { get; set; }
        public CurrentUserDto CurrentUser { get; set; }
        public CurrentUserSettingsDto CurrentUserSettings { get; set; }
        public Guid FormLayoutUid { get; set; }
        public Visit Visit { get; set; }
    }
}
