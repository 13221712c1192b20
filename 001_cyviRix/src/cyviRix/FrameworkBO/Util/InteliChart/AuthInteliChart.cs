/*
 * Defines the authentication request body and the two reply shapes for the InteliChart API.
 * AuthBody carries client_id and scope, and reports its outcome through the inherited
 * SuccesfullyTransmitted flag. AuthToken and Error_Result receive the OAuth-style token or error
 * fields.
 */
using System;

namespace cyviRix.FrameworkBO.Util.InteliChart
{
    public class AuthBody : InteliChartApiBase
    {
        public string client_id;
        public string scope;

        public override Guid? MessageObjectId()
        {
            return null;
        }

        /// <summary>
        /// Empty, unlike the api/... paths of the data messages; MessageObjectId is null because
        /// authentication refers to no stored record.
        /// </summary>
        public override string WebApiDirectory()
        {
            return string.Empty;
        }

        public override string MessageCategory()
        {
            return "Authentication";
        }

        public override string MessageName()
        {
            return "Authentication";
        }

        public override string DiagnosticMessage()
        {
            if (SuccesfullyTransmitted == false)
                return "The InteliChart Job could not Authenticate with the InteliChart API.";

            return "The InteliChart Job Authenticated with the InteliChart API.";
        }
    }
    public class AuthToken
    {
        public string access_token;
        public string token_type;
    }
    public class Error_Result
    {
        public string error;
        public string error_description;
    }

}
