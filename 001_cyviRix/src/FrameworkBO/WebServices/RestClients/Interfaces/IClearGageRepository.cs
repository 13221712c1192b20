/*
 * Declares calls that return strings for a patient payment dashboard, one-time payments, recent
 * transactions, and adding or editing payment plans and subscriptions. Add calls take a patient
 * id, names and a double amount, while edit calls take only a plan or subscription id.
 * SetParameters takes a ParametersDTO that the other calls never receive directly.
 */
using ClearGage.SSO;
using cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.DTO;

namespace FrameworkBO.WebServices.RestClients.Interfaces;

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
}
