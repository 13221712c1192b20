/*
 * Declares the server operations behind visit checkout. These cover reading and updating the
 * billing, visit detail, orders and co-sign panels, each keyed by a visit Guid within the caller's
 * ObjectContext. They also cover note completion checks and saving the note. Every operation
 * returns a CommandResult, except DpnRequiredCompleteWarning, which takes a Visit business object
 * directly and returns a plain string.
 */
using cyviRix.Framework.Context;
using Neo.Core;
using System;
using System.Collections.Generic;
using AppService.Frameworks.Validation;
using AppService.Core.Models.FND.VisitCheckout;
using AppService.Core.Models.Users.Settings;
using AppService.Core.Models.Security;

namespace cyviRix.FrameworkBO.Interfaces.FND
{
    public interface IFndVisitCheckoutService
    {
        CommandResult<FndCheckoutBillingPanelDto> GetCheckoutBillingPanel(ObjectContext objectContext, CurrentUserDto user, Guid visitId, Guid proposedARBatchUid);
        /// <summary>
        /// The billing panel update takes the same proposed AR batch Uid as the read, plus the
        /// user's settings and the edited DTO.
        /// </summary>
        CommandResult<FndCheckoutBillingPanelDto> UpdateCheckoutBillingPanel(ObjectContext objectContext, CurrentUserDto user, CurrentUserSettingsDto currentUserSettings, Guid visitId, Guid proposedARBatchUid, FndCheckoutBillingPanelDto billingPanelDto);
        
        CommandResult<FndCheckoutVisitDetailDto> GetCheckoutVisitDetail(ObjectContext objectContext, Guid visitId);
        CommandResult<FndCheckoutOrdersPanelDto> GetCheckoutOrdersPanel(ObjectContext objectContext, CurrentUserDto user, Guid visitId);
        /// <summary>
        /// The visit detail, visit and orders panel updates, and SaveNote, all receive an
        /// IChartAccessUtility from the caller.
        /// </summary>
        CommandResult<bool> UpdateCheckoutVisitDetail(ObjectContext objectContext, CurrentUserDto user, Guid visitId, FndCheckoutVisitDetailDto visitDetailDto, IChartAccessUtility cau);
        CommandResult<bool> UpdateCheckoutVisit(ObjectContext objectContext, CurrentUserDto user, CurrentUserSettingsDto currentUserSettings, Guid visitId, Guid proposedARBatchUid, FndCheckoutVisitDto checkoutVisitDto, IChartAccessUtility cau);
        CommandResult<bool> UpdateCheckoutOrdersPanel(ObjectContext objectContext, IChartAccessUtility cau, CurrentUserDto user, Guid visitId, FndCheckoutOrdersPanelDto ordersPanelDto);
        
        CommandResult<FndVisitCoSignPanelDto> GetVisitCoSignPanel(ObjectContext objectContext, Guid visitId);
        CommandResult<bool> UpdateVisitCoSignPanel(ObjectContext objectContext, CurrentUserDto user, Guid visitId, FndVisitCoSignPanelDto coSignPanelDto);

        /// <summary>
        /// Only this validation takes a list of add-in Uids to run and the user's token type;
        /// IncompleteNoteValidation takes just the visit.
        /// </summary>
        CommandResult<List<CompleteNoteValidationDto>> CompleteNoteValidation(ObjectContext objectContext, Guid visitId, List<Guid> listAddinsToRun, TokenType currentUserTokenType);

        /// <summary>
        /// Keyed by patient rather than visit, and returns an integer inside the command result.
        /// </summary>
        CommandResult<int> ClinicalDecisionSupportRulesApply(ObjectContext objectContext, Guid patientId);

        string DpnRequiredCompleteWarning(cyviRix.Prm.BusinessObject.Visit visit, TokenType currentUserTokenType);

        CommandResult SaveNote(ObjectContext objectContext, CurrentUserDto user, Guid visitId, IChartAccessUtility cau);

        CommandResult<bool> HasIncompleteCdsm(ObjectContext objectContext, Guid visitId);

        CommandResult<List<CompleteNoteValidationDto>> IncompleteNoteValidation(ObjectContext objectContext, Guid visitId);
    }
}
