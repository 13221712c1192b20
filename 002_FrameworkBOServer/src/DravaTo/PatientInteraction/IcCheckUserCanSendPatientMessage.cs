/*
 * Decides whether a portal message may be sent by checking the user's account first and then the
 * person's practice account, and merges both outcomes into one response. The patient check is
 * skipped when the user check asks to try again later, and the merged response then carries only
 * the user's result. RollupResponses copies flags and joins the error texts of whichever checks
 * failed.
 */
using System;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Server.Interfaces.InteliChart;
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public class IcCheckUserCanSendPatientMessage : IIcCheckUserCanSendPatientMessage
    {
        private readonly ICheckPersonPracticeAccount _checkPersonPracticeAccount;
        private readonly IIcCheckUserAccountService _checkUserAccountService;
        private readonly IRequestPayloadConfig _requestPayloadConfig;

        public IcCheckUserCanSendPatientMessage(ICheckPersonPracticeAccount checkPersonPracticeAccount, IIcCheckUserAccountService checkUserAccountService, IRequestPayloadConfig requestPayloadConfig)
        {
            _checkPersonPracticeAccount = checkPersonPracticeAccount;
            _checkUserAccountService = checkUserAccountService;
            _requestPayloadConfig = requestPayloadConfig;
        }

        public IcPortalMessageSendAuthenticationResponse CanSendMessage(IcPortalMessageSendAuthenticationRequest request)
        {
            IcAuthenticationResult uar = CheckUserAccount(request.UserId);
            IcAuthenticationResult par = null;

            // When the user check says to try again later, the patient check is not run. par stays
            // null, and RollupResponses never sets IsPatientAuthenticated from it.
            if (!uar.TryAgainLater) 
            {
                par = CheckPersonHasActiveAccount(request.PersonId);
            }

            return RollupResponses(uar, par);
        }

        private IcAuthenticationResult CheckPersonHasActiveAccount(Guid personId)
        {
            var request = new IcAuthenticationPatientRequest { PersonId = personId };
            // The processor settings are looked up by the fixed key "CheckPersonPracticeAccount".
            // SendOnDemand returns a pair, and only its second item, the authentication result, is
            // used.
            IcProcessorDto processorDto = _requestPayloadConfig.GetProcessorConfig("CheckPersonPracticeAccount");

            return _checkPersonPracticeAccount.SendOnDemand(processorDto, request).Item2;
        }

        private IcAuthenticationResult CheckUserAccount(Guid userId)
        {
            var request = new IcAuthenticationUserRequest { UserId = userId };
            return _checkUserAccountService.CheckUserAccount(request);
        }

        private IcPortalMessageSendAuthenticationResponse RollupResponses(IcAuthenticationResult uar, IcAuthenticationResult par)
        {
            // We technically return a copy of the same object, but I like the idea of 
            // whoever is calling this class gets an object that has nothing to
            // do with processing.... but is what its supposed to be. Also we don't
            // know what type of error might occur and we don't want to leak that 
            // information.
            var response = new IcPortalMessageSendAuthenticationResponse
            {
                IsUserAuthenticated = uar.IsAuthenticated,
            };

            if (par != null)
            {
                response.IsPatientAuthenticated = par.IsAuthenticated;
            }

            // When both checks pass, the response returns without TryAgainLater or error text.
            if (response.IsPatientAuthenticated && response.IsUserAuthenticated)
            {
                return response;
            }

            // Set when either check asked for a retry.
            if (uar.TryAgainLater || (par != null && par.TryAgainLater))
            {
                response.TryAgainLater = true;
            }

            if (!response.IsUserAuthenticated)
            {
                response.ErrorMessage = uar.ErrorMessage;
            }

            // Example: a user failure with message A and a patient failure with message B give "A
            // | B". A patient failure alone gives just "B".
            if (!response.IsPatientAuthenticated && par != null)
            {
                if (!string.IsNullOrEmpty(response.ErrorMessage))
                {
                    response.ErrorMessage += " | ";
                }
                response.ErrorMessage += par.ErrorMessage;
            }

            // Details are tagged "User: " or "Patient: " and joined with " | " in the same way as
            // the messages.
            if (!response.IsUserAuthenticated && !string.IsNullOrEmpty(uar.ErrorDetails))
            {
                response.ErrorDetails = "User: " + uar.ErrorDetails;
            }

            if (!response.IsPatientAuthenticated && par != null && !string.IsNullOrEmpty(par.ErrorDetails))
            {
                if (!string.IsNullOrEmpty(response.ErrorDetails)) 
                {
                    response.ErrorDetails += " | ";
                }
                response.ErrorDetails += "Patient: " + par.ErrorDetails;
            }

            return response;
        }
    }
}
