/*
 * Carries connection settings for the decision-support service, the INR order and report endpoints
 * and token generation, loaded from product parameters. GetCredentials looks up each setting by
 * its SystemGuid key through one ListProductParameterFactory and copies its StringValue. IsValid
 * checks only the three values the SOAP client needs.
 */
using Neo.Core;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Util.DiagnosisOne
{
    public class Credentials
    {
        public string Password { get; set; }

        public string Url { get; set; }

        public string Username { get; set; }

        public string OAuthPath { get; set; }

        public string BaseINROrderUrl { get; set; }

        public string BaseINRReportUrl { get; set; }

        public string EnterpriseID { get; set; }

        public string TokenGeneratorUsername { get; set; }

        public string TokenGeneratorPassword { get; set; }

        public string INROrderUsername { get; set; }

        public string INROrderPassword { get; set; }

        public bool CDSInactive { get; set; }

        public bool INRInactive { get; set; }

        /// <summary>
        /// True only when Url, Username and Password are all non-null and non-empty; the OAuth, INR
        /// and token fields are not checked, so a true result says nothing about them.
        /// </summary>
        public bool IsValid()
        {
            return
                !string.IsNullOrEmpty(Url) &&
                !string.IsNullOrEmpty(Username) &&
                !string.IsNullOrEmpty(Password);
        }

        /// <summary>
        /// Each lookup is independent: a missing parameter leaves its string property null and the
        /// two flags false, and raises no exception.
        /// </summary>
        public static Credentials GetCredentials(ObjectContext context)
        {
            Credentials credentials = new Credentials();

            ListProductParameterFactory parameterFactory =
                new ListProductParameterFactory(context);

            // The single parameter variable is reused; each lookup overwrites it, so every null
            // check tests only the lookup just above it.
            ListProductParameter parameter =
                parameterFactory.FindObject(SystemGuid.ProductParameterDiagnosisOneUrl);

            if (parameter != null)
            {
                credentials.Url = parameter.StringValue;
                // The CDS inactive flag comes from the Url parameter row, not from a separate
                // parameter; if that row is missing the flag stays false.
                credentials.CDSInactive = parameter.Inactive;
            }

            parameter =
                parameterFactory.FindObject(SystemGuid.ProductParameterDiagnosisOneUserName);

            if (parameter != null)
            {
                credentials.Username = parameter.StringValue;
            }

            parameter =
                parameterFactory.FindObject(SystemGuid.ProductParameterDiagnosisOnePassword);

            if (parameter != null)
            {
                credentials.Password = parameter.StringValue;
            }

            parameter =
                parameterFactory.FindObject(SystemGuid.ProductParameterDiagnosisOneOAuthPath);

            if (parameter != null)
            {
                credentials.OAuthPath = parameter.StringValue;
            }

            parameter =
                parameterFactory.FindObject(SystemGuid.ProductParameterDiagnosisOneBaseINROrderUrl);

            if (parameter != null)
            {
                credentials.BaseINROrderUrl = parameter.StringValue;
                // Likewise INRInactive comes from the INR order URL parameter's Inactive flag and
                // stays false when that row is missing.
                credentials.INRInactive = parameter.Inactive;

            }
            parameter =
                parameterFactory.FindObject(SystemGuid.ProductParameterDiagnosisOneBaseINRReportUrl);

            if (parameter != null)
            {
                credentials.BaseINRReportUrl = parameter.StringValue;
            }

            parameter =
                parameterFactory.FindObject(SystemGuid.ProductParameterDiagnosisOneEnterpriseID);

            if (parameter != null)
            {
                credentials.EnterpriseID = parameter.StringValue;
            }

            parameter =
                parameterFactory.FindObject(SystemGuid.ProductParameterDiagnosisOneTokenGeneratorUsername);

            if (parameter != null)
            {
                credentials.TokenGeneratorUsername = parameter.StringValue;
            }

            parameter =
                parameterFactory.FindObject(SystemGuid.ProductParameterDiagnosisOneTokenGeneratorPassword);

            if (parameter != null)
            {
                credentials.TokenGeneratorPassword = parameter.StringValue;
            }

            parameter =
                parameterFactory.FindObject(SystemGuid.ProductParameterDiagnosisOneINROrderUsername);

            if (parameter != null)
            {
                credentials.INROrderUsername = parameter.StringValue;
            }

            parameter =
                parameterFactory.FindObject(SystemGuid.ProductParameterDiagnosisOneINROrderPassword);

            if (parameter != null)
            {
                credentials.INROrderPassword = parameter.StringValue;
            }

            return credentials;
        }
    }
}
