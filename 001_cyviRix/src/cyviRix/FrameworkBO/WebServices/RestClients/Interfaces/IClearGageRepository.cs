/*
 * Declares the contract for a ClearGage client. It has seven Get methods that return strings and
 * are keyed by patient, plan or subscription identifiers, plus a parameter setter and a
 * statement-batch call that runs against a Neo ObjectContext.
 */
using ClearGage.SSO;
using Neo.Core;
using cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.DTO;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Interfaces
{
    public interface IClearGageRepository
    {
        string GetPatientDashboard(Patient patient, Guarantor guarantor);

        string GetOneTimePayment(string patientId, string patientLastName, string patientFirstName, double amount);

        string GetRecentTransactions(string patientId);

        string GetAddPaymentPlan(string patientId, string patientLastName, string patientFirstName, double amount);

        string GetEditPaymentPlan(string planId);

        string GetAddSubscription(string patientId, string patientLastName, string patientFirstName, double amount);

        string GetEditSubscription(string subscriptionId);

        void SetParameters(ParametersDTO parameters);

        /// <summary>
        /// Has the same parameter and return types as
        /// IClearGageStatementService.CreateBatchFromExternalIds.
        /// </summary>
        ClearGageStatementCreationDto CreateStatementBatch(ObjectContext objectContext, ClearGateStatementRequest request);
    }
}
