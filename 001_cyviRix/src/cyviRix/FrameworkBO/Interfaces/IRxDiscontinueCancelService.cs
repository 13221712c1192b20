using cyviRix.Prm.BusinessObject;
using Neo.Core;
using AppService.Core.Models.FNC.Rx;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces
{
    /// <summary>
    /// Contract for discontinuing and cancelling patient medications from within a visit, and for
    /// the checks that come first.
    /// </summary>
    public interface IRxDiscontinueCancelService
    {
        /// <summary>
        /// Maps RelPatientMedication to a view module specifict model RxHistoryDiscontinueCancelItemDto
        /// </summary>
        /// <param name="source">The RelPatientMedication</param>
        /// <param name="visit">The visit where this is being discontinued</param>
        /// <returns>The view module specifict model RxHistoryDiscontinueCancelItemDto</returns>
        RxHistoryDiscontinueCancelItemDto MapRelPatientMedication(RelPatientMedication source, Visit visit);

        /// <summary>
        /// Determines if a RelPatientMedication can be discontinued
        /// </summary>
        /// <param name="relpatientMedication">The RelPatientMedication</param>
        /// <param name="visit">The Visit</param>
        /// <param name="errors">If not allowed, then error messages</param>
        /// <returns>True or false</returns>
        bool CanDiscontinueRxMedication(RelPatientMedication relPatientMedication, Visit visit, out List<string> errors);

        /// <summary>
        /// Validates the inputs
        /// </summary>
        /// <param name="startDate">The start date</param>
        /// <param name="endDate">The end date (optional)</param>
        /// <param name="discontinueReasonId">The discontinue reason id</param>
        /// <param name="errors">The error messages</param>
        /// <returns>true or false</returns>
        bool CanDiscontinueRxMedicationValidateInputParams(DateTime startDate, DateTime? endDate, Guid? discontinueReasonId, List<string> errors);

        /// <summary>
        /// Performs the work to discontinue a RelPatientMedication
        /// </summary>
        /// <param name="oc">The Object Context</param>
        /// <param name="relpatientMedication">the RelPatientMedication</param>
        /// <param name="visit">The Visit</param>
        /// <param name="discontinueReasonId">The Discontinue Reason (reference data lookup)</param>
        /// <param name="discontinueText">The discontinue reason text</param>
        /// <param name="discontinueEndDate">The discontinue end date</param>
        /// <param name="drugReactionIds">The drug reaction ids</param>
        /// <param name="drugReactionText">The drug reaction text</param>
        void DiscontinueRxMedication(ObjectContext oc, RelPatientMedication relPatientMedication, Visit visit,
            Guid discontinueReasonId, string discontinueText, DateTime discontinueEndDate, List<DrugReactionDto> drugReactions, string drugReactionText);

        /// <summary>
        /// Formats a RelPatientMedication description called RxMedication
        /// </summary>
        /// <param name="relPatientMedication"></param>
        /// <returns>The RxMedication description</returns>
        string FormatPatientMedicationDescription(RelPatientMedication relPatientMedication);

        /// <summary>
        /// Gets the list of users that are allowed to cancel prescriptions.
        /// These users may not be the ones who wrote prescriptions, but there are preference settings on each user's CMT tab that relate to whether or not they 
        /// can cancel prescriptions.  This service does a lookup to find those providers for quick checks when users are performing discontinue / cancels. 
        /// </summary>
        /// <returns></returns>
        List<Provider> GetAuthorizedPrescribersThatHaveCancelCapabilities(ObjectContext oc);

        /// <summary>
        /// Gets the start date for a RelPatientMedication.  
        /// This is abstraced because we have different rules for determining different facts on a Completed versus Planned 
        /// (Old model versus new, RxHistory).
        /// </summary>
        /// <param name="source">The RelPatientMedication</param>
        /// <returns>The Start Date</returns>
        DateTime GetMedicationStartDate(RelPatientMedication source);
    }
}
