/*
 * Carries the current user, their settings, and an AssessmentMoveForwardResultDto naming the
 * source form and target visit for the move.
 */
using cyviRix.Framework.Context;
using System;
using AppService.Core.Models.Users.Settings;

namespace AppService.Core.Models.FND.VisitAssessment
{
    public class AssessmentMoveForwardParams
    {
        public CurrentUserDto CurrentUser { get; set; }
        public CurrentUserSettingsDto CurrentUserSettings { get; set; }
        public AssessmentMoveForwardResultDto MoveForwardDto { get; set; }
    }
}
