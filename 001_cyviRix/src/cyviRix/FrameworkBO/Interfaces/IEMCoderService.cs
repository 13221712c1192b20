/*
 * Declares a three-step EM coding flow for a visit. It loads the initial configuration by visit
 * Guid, validates the codes the user picked, then saves the results. The save step takes the
 * EMValidateSelectedResultsDto that the validate step returns, together with the user, the user's
 * settings and an AutoLinkDxCpts choice.
 */
using AppService.Core.Models.EMCoder;
using AppService.Core.Models.Users.Settings;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Context;
using cyviRix.Prm.BusinessObject;
using static cyviRix.Prm.BusinessObject.ProviderBase;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IEMCoderService
    {
        CommandResult<EMInitialConfigurationDto> GetInitialConfiguration(ObjectContext objectContext, System.Guid visitId);

        EMValidateSelectedResultsDto ValidateSelectedCodes(ObjectContext objectContext,
            Visit visit, EMSelectedCodesDto request);

        bool SaveValidatedSelectedCodes(ObjectContext objectContext, 
            Visit visit, AutoLinkDxCpts autoLinkDxCpt, CurrentUserDto user, CurrentUserSettingsDto currentUserSettings, EMValidateSelectedResultsDto validatedResults);
    }
}
