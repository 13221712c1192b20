/*
 * Routes a single client request to its handler. The request XML string is parsed, its
 * ClientRequest/ActionName text is matched against a fixed set of action names, and the matching
 * handler method receives the shared database context together with the parsed document. Every
 * branch returns an XML string: either the handler's own response, or an error response built by
 * BuildPatientPortalErrorResponse for an empty or unknown action. ProcessRequest keeps no state
 * between calls, so one instance can process any number of requests.
 */
namespace FrameworkBO.Util.ChartAccess.ClientRequest
{
    using FrameworkBO.Util.ChartAccess.PatientPortalRequests;
    using PatientPortalRequests = FrameworkBO.Util.ChartAccess.ClientRequest;
    using cyviRix.Framework.Interfaces;
    using System.Collections.Generic;
    using System.Xml;
    public class ProcessClientRequest : ClientRequestBase
    {
        public ProcessClientRequest()
        {
        }
        #region Actions and Arguments
        /// <summary>
        /// LoadXml throws XmlException for malformed input, and that exception is not caught here,
        /// so callers receive it instead of an error response.
        /// </summary>
        public string ProcessRequest(IDBContext idbContext, string sActionAndParams)
        {
            XmlDocument objActionAndParams = new XmlDocument();
            objActionAndParams.LoadXml(sActionAndParams);

            string sXMLFragment = string.Empty;
            string sActionName = GetClientRequestActionName(objActionAndParams);
            // A missing ActionName node and an empty one both land in the else branch, because
            // GetClientRequestActionName returns an empty string for each.
            if (!string.IsNullOrEmpty(sActionName))
            {
                // Matching is exact and case-sensitive, so "getperson" falls through to the
                // default branch.
                switch (sActionName)
                {
                    case "GetPerson":
                        // A fresh handler is created for every request. Handlers such as
                        // ProcessMakeAPayment keep their output writer and stream in instance
                        // fields, so one instance reused across requests would mix their output.
                        PatientPortalRequests.ProcessPersonsRequest getPersonRequest = new ProcessPersonsRequest();
                        sXMLFragment = getPersonRequest.GetPerson(idbContext, objActionAndParams);
                        break;
                    case "GetListProductParameter":
                        PatientPortalRequests.ProcessListProductParameter getListProductParameter = new ProcessListProductParameter();
                        sXMLFragment = getListProductParameter.GetListProductParameter(idbContext, objActionAndParams);
                        break;
                    case "GetPersonWeb":
                        PatientPortalRequests.ProcessPersonWeb personWebRequest = new ProcessPersonWeb();
                        sXMLFragment = personWebRequest.GetPersonWeb(idbContext, objActionAndParams);
                        break;
                    // PutPersonWeb and PutPersonWeb_UpdatePassword use the same ProcessPersonWeb
                    // handler type but call different methods on it.
                    case "PutPersonWeb":
                        PatientPortalRequests.ProcessPersonWeb personWebPutRequest = new ProcessPersonWeb();
                        sXMLFragment = personWebPutRequest.PutPersonWeb(idbContext, objActionAndParams);
                        break;
                    case "PutPersonWeb_UpdatePassword":
                        PatientPortalRequests.ProcessPersonWeb personWebUpdatePasswordRequest = new ProcessPersonWeb();
                        sXMLFragment = personWebUpdatePasswordRequest.PutPersonWeb_UpdatePassword(idbContext, objActionAndParams);
                        break;
                    case "PutAuditTrail":
                        PatientPortalRequests.ProcessAuditTrail putAuditTrailRequest = new ProcessAuditTrail();
                        sXMLFragment = putAuditTrailRequest.PutAuditTrail(idbContext, objActionAndParams);
                        break;
                    case "PutMessage_CreateNewMessage":
                        PatientPortalRequests.ProcessMessage putMessageRequest = new ProcessMessage();
                        sXMLFragment = putMessageRequest.PutMessage_CreateNewMessage(idbContext, objActionAndParams);
                        break;
                    case "GetPrescriptionRefillData":
                        PatientPortalRequests.ProcessPrescription processPrescription = new ProcessPrescription();
                        sXMLFragment = processPrescription.GetPrescriptionRefillData(idbContext, objActionAndParams);
                        break;
                    case "SubmitRxRefillRequest":
                        PatientPortalRequests.ProcessPrescription processSubmitRxRefillRequest = new ProcessPrescription();
                        sXMLFragment = processSubmitRxRefillRequest.SubmitRxRefillRequest(idbContext, objActionAndParams);
                        break;
                    case "GetPatientFamilyHistoryData":
                        PatientPortalRequests.ProcessFamilyHistory processReadRequest = new ProcessFamilyHistory();
                        sXMLFragment = processReadRequest.GetPatientFamilyHistoryData(idbContext, objActionAndParams);
                        break;
                    case "SavePatientFamilyHistoryData":
                        PatientPortalRequests.ProcessFamilyHistory processWriteRequest = new ProcessFamilyHistory();
                        sXMLFragment = processWriteRequest.SavePatientFamilyHistoryData(idbContext, objActionAndParams);
                        break;
                    // The action name GetWebWidgetParams maps to the make-a-payment parameter
                    // lookup.
                    case "GetWebWidgetParams":
                        ProcessMakeAPayment getMakeAPaymentParams = new ProcessMakeAPayment();
                        sXMLFragment = getMakeAPaymentParams.GetMakeAPaymentParams(idbContext, objActionAndParams);
                        break;
                    default:
                        // The unknown name is echoed into the message. For example, action "Foo"
                        // produces "The action 'Foo' has not been implemented." with module
                        // ClientRequest.ProcessRequest.
                        var errorMessages = new List<string>();
                        errorMessages.Add("The action '" + sActionName + "' has not been implemented.");
                        sXMLFragment = BuildPatientPortalErrorResponse("ClientRequest.ProcessRequest", errorMessages);
                        break;
                }
            }
            else
            {
                var errorMessages = new List<string>();
                errorMessages.Add("The action to be performed is an empty string.");
                sXMLFragment = BuildPatientPortalErrorResponse("ClientRequest.ProcessRequest", errorMessages);
            }

            return sXMLFragment;
        }

        #endregion
    }
}
