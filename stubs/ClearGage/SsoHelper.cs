// Stand-in for the ClearGage.SSO library: builds the signed single-sign-on links to the payment portal's dialogs.
// Each link is the host, the dialog's path and a query of the account and the patient's fields, signed with
// HMAC-SHA256 under the client key; nothing is sent anywhere.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace ClearGage.SSO
{
    public class Patient
    {
        public string PatientId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string BirthDate { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Phone { get; set; }
        public string EmailAddress { get; set; }
    }

    public class Guarantor : Patient { }

    public class SsoHelper
    {
        public enum Mode { TEST, SANDBOX, PRODUCTION }

        private readonly string clientId, username, password, key, name;
        private string host = "https://localhost";
        private Mode mode = Mode.PRODUCTION;

        public SsoHelper(string clientId, string username, string password, string key, string name)
        {
            this.clientId = clientId; this.username = username; this.password = password; this.key = key; this.name = name;
        }

        public void SetMode(Mode mode) { this.mode = mode; }
        public void SetHost(string host) { this.host = host; }

        public string GetPatientDashboardDialogRequestUrl(string patientId) => Url("patient-dashboard", ("patientId", patientId));
        public string GetPatientDashboardDialogRequestUrl(Patient patient, Guarantor guarantor) => Url("patient-dashboard", Fields("patient", patient).Concat(Fields("guarantor", guarantor)).ToArray());
        public string GetOneTimePaymentDialogRequestUrl(Patient patient, double amount, string description, string reference) => Url("one-time-payment", Fields("patient", patient).Concat(new[] { ("amount", Amount(amount)), ("description", description), ("reference", reference) }).ToArray());
        public string GetRecentTransactionsDialogRequestUrl(string patientId, string startDate, string endDate) => Url("recent-transactions", ("patientId", patientId), ("startDate", startDate), ("endDate", endDate));
        public string GetAddPaymentPlanDialogRequestUrl(Patient patient, double amount, string description = "", string reference = "", double? downPayment = null, int? installments = null) => Url("add-payment-plan", Fields("patient", patient).Concat(new[] { ("amount", Amount(amount)), ("description", description), ("reference", reference), ("downPayment", downPayment.HasValue ? Amount(downPayment.Value) : null), ("installments", installments?.ToString(CultureInfo.InvariantCulture)) }).ToArray());
        public string GetEditPaymentPlanDialogRequestUrl(string planId, double amount) => Url("edit-payment-plan", ("planId", planId), ("amount", Amount(amount)));
        public string GetAddSubscriptionDialogRequestUrl(Patient patient, double amount, string description, string reference, string frequency, string startDate, string endDate) => Url("add-subscription", Fields("patient", patient).Concat(new[] { ("amount", Amount(amount)), ("description", description), ("reference", reference), ("frequency", frequency), ("startDate", startDate), ("endDate", endDate) }).ToArray());
        public string GetEditSubscriptionDialogRequestUrl(string subscriptionId) => Url("edit-subscription", ("subscriptionId", subscriptionId));

        private static string Amount(double amount) => amount.ToString("0.00", CultureInfo.InvariantCulture);

        private static IEnumerable<(string, string)> Fields(string prefix, Patient p)
        {
            if (p == null) yield break;
            foreach (var prop in typeof(Patient).GetProperties())
                yield return (prefix + "." + prop.Name, (string)prop.GetValue(p));
        }

        private string Url(string dialog, params (string Name, string Value)[] fields)
        {
            var query = new List<(string Name, string Value)> { ("clientId", clientId), ("username", username), ("name", name), ("mode", mode.ToString()), ("timestamp", DateTime.UtcNow.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture)) };
            query.AddRange(fields.Where(f => !string.IsNullOrEmpty(f.Value)));
            string text = string.Join("&", query.Select(q => Uri.EscapeDataString(q.Name) + "=" + Uri.EscapeDataString(q.Value ?? "")));
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes((key ?? "") + (password ?? ""))))
            {
                string signature = BitConverter.ToString(hmac.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLowerInvariant();
                return host.TrimEnd('/') + "/sso/" + dialog + "?" + text + "&signature=" + signature;
            }
        }
    }
}
