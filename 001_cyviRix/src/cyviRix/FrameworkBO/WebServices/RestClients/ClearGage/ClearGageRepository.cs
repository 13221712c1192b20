/*
 * Wraps one SsoHelper to build request URLs for patient dialogs: dashboard, one-time payment,
 * recent transactions, adding or editing payment plans, and adding or editing subscriptions.
 * SetParameters must run first, because it creates the helper and picks sandbox or production
 * mode. Every Get method reads that shared helper, so calling one earlier dereferences a null
 * field. Methods that take an id and names build a Patient from them and pass empty strings for
 * the helper's remaining text arguments.
 */
using System;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.DTO;
using ClearGage.SSO;

namespace cyviRix.FrameworkBO.WebServices.RestClients.ClearGage
{
    public class ClearGageRepository : global::FrameworkBO.WebServices.RestClients.Interfaces.IClearGageRepository
    {
        /// <summary>
        /// Null until SetParameters runs; each later call replaces it with a new helper.
        /// </summary>
        private SsoHelper _ssoHelper;

        public void SetParameters(ParametersDTO parameters)
        {
            _ssoHelper = new SsoHelper(parameters.clientID, parameters.username, parameters.password, parameters.key, parameters.name);
            // The match is a case-sensitive substring test, so "UAT-TEST" selects sandbox while
            // "test" selects production. A null environment throws here, after the helper has
            // already been assigned.
            if (parameters.environment.Contains("TEST"))
            {
                _ssoHelper.SetMode(SsoHelper.Mode.SANDBOX);
            }
            else
            {
                _ssoHelper.SetMode(SsoHelper.Mode.PRODUCTION);
                // Only the production branch sets a host from prodUrl; the sandbox branch sets no
                // host in this method.
                _ssoHelper.SetHost(parameters.prodUrl);
            }
        }

        public string GetPatientDashboard(Patient patient, Guarantor guarantor)
        {
            // Both branches make the same call, so a null guarantor reaches the helper as null
            // either way.
            if(guarantor != null)
            {
                return _ssoHelper.GetPatientDashboardDialogRequestUrl(patient, guarantor);
            }
            else { 
                return _ssoHelper.GetPatientDashboardDialogRequestUrl(patient, null);
            }
        }
        public string GetOneTimePayment(string patientId, string patientLastName, string patientFirstName, Double amount)
        {
            var patient = new Patient { PatientId = patientId , LastName = patientLastName, FirstName = patientFirstName };

            return _ssoHelper.GetOneTimePaymentDialogRequestUrl(patient, amount, "", "");
        }
        public string GetRecentTransactions(string patientId)
        {
            return _ssoHelper.GetRecentTransactionsDialogRequestUrl(patientId, "", "");
        }
        public string GetAddPaymentPlan(string patientId, string patientLastName, string patientFirstName, double amount)
        {
            var patient = new Patient { PatientId = patientId, LastName = patientLastName, FirstName = patientFirstName };

            return _ssoHelper.GetAddPaymentPlanDialogRequestUrl(patient, amount, "", "", null, null);
        }
        public string GetEditPaymentPlan(string planId)
        {
            return _ssoHelper.GetEditPaymentPlanDialogRequestUrl(planId, 0);
        }
        public string GetAddSubscription(string patientId, string patientLastName, string patientFirstName, double amount)
        {
            var patient = new Patient { PatientId = patientId, LastName = patientLastName, FirstName = patientFirstName };

            return _ssoHelper.GetAddSubscriptionDialogRequestUrl(patient, amount, "", "", "", "", "");
        }
        public string GetEditSubscription(string subscriptionId)
        {
            return _ssoHelper.GetEditSubscriptionDialogRequestUrl(subscriptionId);
        }
    }

}
