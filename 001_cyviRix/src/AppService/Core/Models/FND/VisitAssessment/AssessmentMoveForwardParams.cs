namespace AppService.Core.Models.FND.VisitAssessment
{
    public class AssessmentMoveForwardParams
    {
        public CurrentUserDto CurrentUser { get; set; }
        public CurrentUserSettingsDto CurrentUserSettings { get; set; }
        public object MoveForwardDto { get; set; }
    }
}
