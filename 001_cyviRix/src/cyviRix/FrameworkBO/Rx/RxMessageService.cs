/*
 * Loads the pending inbound refill request for one patient, pharmacy and provider through a stored
 * procedure, and rewrites line breaks in RxChange comparison values as HTML breaks in place.
 */
using Neo.Core;
using Neo.Framework;
using System.Collections.Generic;
using AppService.Core.Models.Messages.RxChange;
using cyviRix.Prm.BusinessObject;
using System.Text.RegularExpressions;
using System;
using cyviRix.FrameworkBO.Interfaces;

namespace cyviRix.FrameworkBO.Rx
{
    public class RxMessageService : IRxMessageService
    {
        public Message_Rx_Refill_Request GetPendingRxRefillMessage(ObjectContext objectContext,
                                                                   Guid patientId, Guid pharmacyId, Guid providerId)
        {
            // The provider, pharmacy and patient ids are passed to the stored procedure as named
            // parameters, and its loaded object is returned directly.
            var patientMessage = objectContext.FetchObjectGraph<Message_Rx_Refill_Request>(
                "LoadeRxInboundRxRenewalRequest_PatientPortal",
                "@providerUid", providerId,
                "@pharmacyUid", pharmacyId,
                "@patientUid", patientId
                );

            return patientMessage;
        }

        public void ReplaceCompareMessageValueLineBreakWithHtmlLineBreak(List<RxChangeCompareMessageDto> rxChangeCompareMessageDto)
        {
            foreach (var compareMessage in rxChangeCompareMessageDto)
            {
                if (compareMessage.Value == null) continue;
                for (var i = 0; i <= compareMessage.Value.Length - 1; i++)
                {
                    if (!string.IsNullOrEmpty(compareMessage.Value[i]))
                    {
                        // Covers CRLF, a lone CR and a lone LF, so "a\r\nb" becomes "a<br>b". Null
                        // arrays and null or empty entries are skipped.
                        compareMessage.Value[i] = Regex.Replace(compareMessage.Value[i], @"\r\n?|\n", "<br>");
                    }
                }
            }
        }
    }
}
