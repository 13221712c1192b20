using System;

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
