namespace AppService.Core.Models.FND.VisitAssessment
{
    public class AssessmentMoveForwardParams
    {
        public CurrentUser CurrentUser { get; set; }
        public CurrentUserSettingsDto CurrentUserSettings { get; set; }
        public object MoveForwardDto { get; set; }
    }
}
