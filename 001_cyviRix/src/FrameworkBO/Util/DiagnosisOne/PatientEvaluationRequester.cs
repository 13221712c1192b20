/*
 * Entry points for patient evaluation, catalog publishing and retrieval, and INR link generation,
 * each opening its own object context. Evaluation validates credentials, groups patients into
 * catalog batches, and sends each batch with a configured timeout. It feeds every response
 * document to EvaluatePatientResponse and saves the context once at the end if the results ask for
 * it. Failures inside a batch are collected as text and the loop moves on, so callers get counts
 * and an error string rather than an exception. The INR methods copy credentials into INRParams
 * and hand link building to INRWeb.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace FrameworkBO.Util.DiagnosisOne
{
    public class PatientEvaluationRequester
    {
        /// <summary>
        /// Wraps one patient in an array so single and list evaluation share the same path.
        /// </summary>
        public object[] EvaluatePatient(IDBContext dbContext, CDSPatient cdsPatient)
        {
            CDSPatient[] cdsPatients = { cdsPatient };
            return EvaluatePatientList(dbContext, cdsPatients);
        }

        public object[] EvaluatePatientList(IDBContext dbContext, CDSPatient[] cdsPatients)
        {
            string exceptionMsg = string.Empty;
            // Layout returned: index 0 is Unsuccessful, 1 is Successful, and 2 is the error text.
            object[] results = new object[3] ; 
            EvaluatePatientResults evaluatePatientResults = new EvaluatePatientResults();

            using (ObjectContext objectContext = dbContext.GetObjectContext("PatientEvaluationRequester", true, null))
            {
                // The request type becomes the prefix of every saved file name.
                IFileSaver fileSaver = FileSaver.CreateFileSaver(objectContext, "EvaluatePatientService");

                Credentials credentials = Credentials.GetCredentials(objectContext);
                // Thrown before any batch work and outside the per-batch catch, so it reaches the
                // caller.
                if (!credentials.IsValid())
                    throw new ArgumentException("Unable to Evaluate Patient - Missing or invalid Credentials.");

                IEnumerable<PatientBatch> patientBatches = CreateBatchesFromCDSPatients(objectContext, cdsPatients);
                // Created once and passed to every request and every response, so entries persist
                // from one batch to the next.
                var processedPatientUids = new Dictionary<string, Guid>();
                
                foreach (var patientBatch in patientBatches)
                {
                    // A failure while building, sending or parsing stops only this batch; records
                    // and counts from messages already processed stay.
                    try
                    {
                        EvaluatePatientRequest evaluatePatientRequest = new EvaluatePatientRequest(processedPatientUids, fileSaver, evaluatePatientResults);
                        evaluatePatientRequest.Create(objectContext, patientBatch);
                        ListProductParameterFactory listProductParameterFactory = new ListProductParameterFactory(objectContext);
                        // The timeout comes from the parameter named by MessageTimeoutName; ?. and
                        // ?? give 1 when that parameter is missing.
                        int timeout = listProductParameterFactory.FindUnique("ParameterName={0}", AlerePesClient.MessageTimeoutName)?.IntegerValue ?? 1;
                        AlerePesClient alerePesClient = new AlerePesClient(fileSaver, timeout);
                        var responses = alerePesClient.EvaluatePatient(credentials, patientBatch.CatalogCode, evaluatePatientRequest.ToXml);
                        foreach (XmlDocument response in responses)
                        {
                            SaveResponseToFile(fileSaver, response);
                            var evaluatePatientResponse = new EvaluatePatientResponse(processedPatientUids);
                            evaluatePatientResponse.Process(objectContext, evaluatePatientResults, response);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Message and stack trace of each failing batch are appended in turn.
                        exceptionMsg = exceptionMsg + ex.Message + "\n" + ex.StackTrace + "\n";
                    }                    
                }

                // One save covers all batches, including records created before a later batch
                // failed.
                if (evaluatePatientResults.SaveRequired)
                    objectContext.SaveChanges();
            }
            if (exceptionMsg != string.Empty)
                evaluatePatientResults.Error = evaluatePatientResults.Error + "\n" + exceptionMsg;
            results[0] = evaluatePatientResults.Unsuccessful;
            results[1] = evaluatePatientResults.Successful;
            results[2] = evaluatePatientResults.Error;
            return results;
        }

        public PESResponse PublishSimpleCatalog(IDBContext dbContext, 
            string providerCatCode, 
            string providerCatalogName, 
            string providerCatalogDesc, 
            object [] ruleFirstVersionIDs)
        {
            using (ObjectContext objectContext = dbContext.GetObjectContext("PatientEvaluationRequester", true, null))
            {
                IFileSaver fileSaver = FileSaver.CreateFileSaver(objectContext, "PublishSimpleCatalog");
                Credentials credentials = Credentials.GetCredentials(objectContext);
                if (!credentials.IsValid())
                    throw new ArgumentException("Unable to Publish Catalog - Missing or invalid Credentials.");

                // Each rule id is cast with as string, so non-string elements become null; a null
                // array stays null, and PublishSimpleCatalogRequest reads its Length.
                var pubSimpCat = new PublishSimpleCatalogArguments
                {
                    ProviderCatalogCode = providerCatCode,
                    ProviderCatalogName = providerCatalogName,
                    ProviderCatalogDescription = providerCatalogDesc,
                    RuleFirstVersionIds = ruleFirstVersionIDs == null ? null : Array.ConvertAll(ruleFirstVersionIDs, id => id as string)
                };

                var pubSimpCatReq = new PublishSimpleCatalogRequest(pubSimpCat);

                ListProductParameterFactory listProductParameterFactory = new ListProductParameterFactory(objectContext);
                int timeout = listProductParameterFactory.FindUnique("ParameterName={0}", AlerePesClient.MessageTimeoutName)?.IntegerValue ?? 1;

                var pesResponse = new AlerePesClient(fileSaver, timeout).PublishSimpleCatalog(credentials, pubSimpCatReq);

                return pesResponse;
            }
        }

        public PESResponse RetrieveCatalog(IDBContext dbContext, string catalogCode)
        {
            using (ObjectContext objectContext = dbContext.GetObjectContext("PatientEvaluationRequester", true, null))
            {
                IFileSaver fileSaver = FileSaver.CreateFileSaver(objectContext, "RetrieveCatalog");
                Credentials credentials = Credentials.GetCredentials(objectContext);
                if (!credentials.IsValid())
                    throw new ArgumentException("Unable to Retrieve Catalog - Missing or invalid Credentials.");

                ListProductParameterFactory listProductParameterFactory = new ListProductParameterFactory(objectContext);
                int timeout = listProductParameterFactory.FindUnique("ParameterName={0}", AlerePesClient.MessageTimeoutName)?.IntegerValue ?? 1;

                var pesResponse = new AlerePesClient(fileSaver, timeout).RetrieveCatalog(credentials, catalogCode);

                return pesResponse;
            }
        }

        private void SaveResponseToFile(IFileSaver fileSaver, XmlDocument response)
        {
            // If either argument is null, nothing is written; otherwise the response's inner XML
            // goes to the saver, which checks its own enabled flag.
            if ((fileSaver == null) || (response == null))
                return;
            fileSaver.SaveResponseToFile(response.InnerXml);
        }

        private static IEnumerable<PatientBatch> CreateBatchesFromCDSPatients(ObjectContext objectContext, IEnumerable<CDSPatient> cdsPatients)
        {
            // A new factory per call, because the factory keeps its output list between Create
            // calls.
            var patientBatchFactory = new PatientBatchFactory();
            var batches = patientBatchFactory.Create(objectContext, cdsPatients);
            return batches;
        }

        public string GenerateINROrderURL(IDBContext dbContext, Guid visitUid)
        {
            string retVal = string.Empty;
            DateTime eulaAcceptanceDate;

            // Disposed in the finally block below, matching what a using block does.
            ObjectContext objectContext = dbContext.GetObjectContext("PatientEvaluationRequester", true, null);
            try
            {
                using (System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(dbContext.ConnectString))
                {
                    conn.Open();
                    System.Data.SqlClient.SqlCommand cmd = conn.CreateCommand();
                    // The newest LastModifiedDate in VersionPrm is sent as the EULA acceptance
                    // date.
                    cmd.CommandText = "SELECT TOP 1 LastModifiedDate FROM VersionPrm Order By LastModifiedDate Desc";
                    // The cast fails when the table has no rows, since ExecuteScalar then yields
                    // null.
                    eulaAcceptanceDate = (DateTime)cmd.ExecuteScalar();
                }

                // Unlike evaluation, this path does not check the credentials with IsValid.
                Credentials credentials = Credentials.GetCredentials(objectContext);

                // ToShortDateString formats with the current culture, so the date text in the link
                // follows it.
                INRParams wfp = new INRParams
                                    {
                                        OAuthPath = credentials.OAuthPath,
                                        Username = credentials.INROrderUsername,
                                        Password = credentials.INROrderPassword,
                                        EntId = credentials.EnterpriseID,
                                        BaseINROrderUrl = credentials.BaseINROrderUrl,
                                        TokenGeneratorPassword = credentials.TokenGeneratorPassword,
                                        TokenGeneratorUsername = credentials.TokenGeneratorUsername,
                                        VisitUid = visitUid,
                                        EULAAcceptanceDate = eulaAcceptanceDate.ToShortDateString()
                                    };

                INRWeb inrw = new INRWeb(wfp);
                retVal = inrw.GenerateINROrderUrl(objectContext);
            }
            finally
            {
                if (objectContext != null)
                {
                    objectContext.Dispose();
                }
            }
            return retVal;
        }

        public string GenerateINRReportURL(IDBContext dbContext, Guid providerUid, string orderID, INRReportType rptType)
        {
            string retVal = string.Empty;

            using (ObjectContext objectContext = dbContext.GetObjectContext("PatientEvaluationRequester", true, null))
            {
                ProviderFactory providerFactory = new ProviderFactory(objectContext);
                // INRWeb reads the provider only for ProviderReport, so order reports do not
                // depend on this lookup.
                Provider provider = providerFactory.FindObject(providerUid);

                Credentials credentials = Credentials.GetCredentials(objectContext);

                INRParams wfp = new INRParams
                {
                    OAuthPath = credentials.OAuthPath,
                    Username = credentials.INROrderUsername,
                    Password = credentials.INROrderPassword,
                    EntId = credentials.EnterpriseID,
                    BaseINRReportUrl = credentials.BaseINRReportUrl,
                    TokenGeneratorPassword = credentials.TokenGeneratorPassword,
                    TokenGeneratorUsername = credentials.TokenGeneratorUsername,
                    VisitUid = Guid.Empty,
                    EULAAcceptanceDate = null
                };

                INRWeb inrw = new INRWeb(wfp);
                retVal = inrw.GenerateINRReportUrl(objectContext, provider, orderID, rptType);
            }

            return retVal;
        }
    }
}
