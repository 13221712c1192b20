/*
 * Turns an account authentication request into queued background work under the name
 * "AuthenticateAccount". It also builds identifier parameters that tie that same name to a
 * patient.
 */
using System;

using Neo.Core;

using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.InteliChart.ClientServices;
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.ServerLogging;

namespace cyviRix.FrameworkBO.InteliChart.Polling
{
    public class IcAuthenticateAccountService : IIcAuthenticateAccountService
    {
        private readonly InteliChartLogger _logger;
        private readonly IIcBackgroundTaskQueueService _queueService;

        public IcAuthenticateAccountService(InteliChartLogger logger, 
            IIcBackgroundTaskQueueService queueService)
        {
            _logger = logger;
            _queueService = queueService;
        }

        public void Accept(ObjectContext objectContext,
            IcPatientAccountAuthenticationDto icAccountAuthenticationDto, DiagnosticDetails diagnosticDetails)
        {
            _logger.Instance().Debug($"AuthenticateAccount for " + icAccountAuthenticationDto
                               .VendorPersonId + "with AccountID " + icAccountAuthenticationDto
                               .SelfRegisteredAccountId + " pushed");

            // The caller's object context goes to the queue service and is then saved below, so
            // both steps act on one context.
            _queueService.Enqueue(objectContext, "AuthenticateAccount", icAccountAuthenticationDto);

            // Saving comes after the enqueue so that whatever the queue service placed in the
            // context is committed with this call.
            objectContext.SaveChanges(true);
        }

        public IcTransactedIdentifierParameters CreateIcTransactedIdentifierParameters(Guid patientUid)
        {
            // Uses the same "AuthenticateAccount" name as Accept and links it to a Patient object
            // by its uid.
            return IcTransactedIdentifierParameters
                .CreateWithForeignObjectUid("AuthenticateAccount", "Patient", patientUid);
        }
    }
}
