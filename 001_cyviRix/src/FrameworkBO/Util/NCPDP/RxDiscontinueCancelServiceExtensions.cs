/*
 * Adds an extension overload that discontinues a patient medication through
 * IRxDiscontinueCancelService with one argument fewer than the service method takes.
 */
using System;
using System.Collections.Generic;
using AppService.Core.Models.FNC.Rx;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace FrameworkBO.Util.NCPDP
{
    internal static class RxDiscontinueCancelServiceExtensions
    {
        /// <summary>Discontinues the medication as the change request does: without drug reaction text.</summary>
        public static void DiscontinueRxMedication(this IRxDiscontinueCancelService service, ObjectContext oc, RelPatientMedication relPatientMedication, Visit visit,
            Guid discontinueReasonId, string discontinueText, DateTime discontinueEndDate, List<DrugReactionDto> drugReactions)
        {
            // Every caller value, including the drugReactions list, passes through unchanged. Only
            // the trailing argument is fixed at null.
            service.DiscontinueRxMedication(oc, relPatientMedication, visit, discontinueReasonId, discontinueText, discontinueEndDate, drugReactions, null);
        }
    }
}
