using AppService.Core.Models.Messages.RxChange;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces
{
    /// <summary>
    /// Exposes Rx Renewals and Rx changes messages functions.
    /// </summary>
    public interface IRxMessageService
    {
        /// <summary>
        /// Finds a pending refill request that matches the given patient, pharmacy and provider.
        /// </summary>
        Message_Rx_Refill_Request GetPendingRxRefillMessage(ObjectContext objectContext, Guid patientId, Guid pharmacyId, Guid providerId);

        /// <summary>
        /// Replaces Compare Message Value Line Break With Html Line Break.
        /// </summary>
        /// <param name="rxChangeCompareMessageDto">Gets the source rxChangeCompareMessageDto.</param>
        void ReplaceCompareMessageValueLineBreakWithHtmlLineBreak(List<RxChangeCompareMessageDto> rxChangeCompareMessageDto);
    }
}
