/*
 * Wraps one SsoHelper, built by SetParameters, and turns each request for a patient dashboard,
 * payment, payment plan or subscription into a call on that helper, returning the helper's string
 * unchanged. SetParameters must run before any getter, because the helper field stays null until
 * then and every getter dereferences it. Calling SetParameters again replaces the helper, so later
 * calls use the newest parameters.
 */
using FrameworkBO.WebServices.RestClients.Interfaces;
using cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.DTO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System;
using ClearGage.SSO;

namespace FrameworkBO.WebServices.RestClients.ClearGage
{
    public class ClearGageRepository : IClearGageRepository
    {
        private SsoHelper ssoHelper;

        public ClearGageRepository()
        {

        }

        public void SetParameters(ParametersDTO parameters)
        {
            ssoHelper = new SsoHelper(parameters.clientID, parameters.username, parameters.password, parameters.key, parameters.name);
            if (parameters.environment.Contains("TEST"))
                ssoHelper.SetMode(SsoHelper.Mode.TEST);
            else
                ssoHelper.SetMode(SsoHelper.Mode.PRODUCTION);
        }

        public string GetPatientDashboard(string patientId)
        {
            return ssoHelper.GetPatientDashboardDialogRequestUrl(patientId);
        }

        /// <summary>
        /// The dashboard of the given patient, with its guarantor when there is one (IClearGageRepository).
        /// </summary>
        public string GetPatientDashboard(Patient patient, Guarantor guarantor)
        {
            return ssoHelper.GetPatientDashboardDialogRequestUrl(patient, guarantor);
        }

        public string GetOneTimePayment(string patientId, string patientLastName, string patientFirstName, double amount)
        {
            // Only the id and both names are filled in, and the other Patient members keep their
            // defaults; the plan and subscription methods below build their Patient the same way.
            Patient patient = new Patient();
            patient.PatientId = patientId;
            patient.LastName = patientLastName;
            patient.FirstName = patientFirstName;

            return ssoHelper.GetOneTimePaymentDialogRequestUrl(patient, amount, "", "");
        }

        public string GetRecentTransactions(string patientId)
        {
            return ssoHelper.GetRecentTransactionsDialogRequestUrl(patientId, "", "");
        }

        public string GetAddPaymentPlan(string patientId, string patientLastName, string patientFirstName, double amount)
        {
            Patient patient = new Patient();
            patient.PatientId = patientId;
            patient.LastName = patientLastName;
            patient.FirstName = patientFirstName;

            return ssoHelper.GetAddPaymentPlanDialogRequestUrl(patient, amount);
        }

        public string GetEditPaymentPlan(string planId)
        {
            // Only the plan id comes from the caller, and the second argument is always 0.
            return ssoHelper.GetEditPaymentPlanDialogRequestUrl(planId, 0);
        }

        public string GetAddSubscription(string patientId, string patientLastName, string patientFirstName, double amount)
        {
            Patient patient = new Patient();
            patient.PatientId = patientId;
            patient.LastName = patientLastName;
            patient.FirstName = patientFirstName;

            return ssoHelper.GetAddSubscriptionDialogRequestUrl(patient, amount, "", "", "", "", "");
        }

        public string GetEditSubscription(string subscriptionId)
        {
            return ssoHelper.GetEditSubscriptionDialogRequestUrl(subscriptionId);
        }
    }
}
