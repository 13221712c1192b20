  /*
   * Runs registration: CallRegistration reads registration info, stops early on a replication
   * server or when the job engine is not active, and calls PRMRegistration.License.Start through
   * reflection. It then reads the info again, uploads stored error reports in batches of five to
   * the registration service, and reprocesses the license if the license text changed.
   * GetRegistrationInfo also sets the process-wide ReplicationServer flag as a side effect, which
   * both CallRegistration and RegistrationStartupTask read afterwards. GetRegistrationSettings
   * packages the same info, plus server, database and practice state, into a DTO.
   */
  using System;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Xml;
using ApplicationServer.Interfaces;
using FrameworkBO.RegistrationService;
using Framework.Activation;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using cyviRix.FrameworkBO.Joblist.Helpers;

namespace FrameworkBO.WebServices
{
    public class RegistrationSvc : IRegistrationSvc
    {
        /// <summary>
        /// Static and settable only here, and only ever set to true, so once a database reads as a
        /// replication server the flag stays true for the life of the process.
        /// </summary>
        public static bool ReplicationServer { get; private set; }

        /// <summary>
        /// Appended by BuildServiceURL to any registration URL that does not already contain
        /// ".svc".
        /// </summary>
        public static string REGISTRATION_URL_SUFFIX = "/Registration/Registration.svc";

        #region IRegistrationSvc Members
        /// <summary>
        /// Explicit interface members just forward to the static methods, so instance and static
        /// callers share the same state.
        /// </summary>
        bool IRegistrationSvc.CallRegistration(IDBContext dbContext, bool forTest)
        {
            return CallRegistration(dbContext, forTest);
        }

        RegistrationInfo IRegistrationSvc.GetRegistrationInfo(ObjectContext objectContext)
        {
            return GetRegistrationInfo(objectContext);
        }

        #endregion

        /// <summary>
        /// Modify the URL of the service if commonly available
        /// </summary>
        /// <param name="url"></param>
        /// <param name="suffix"></param>
        /// <returns></returns>
        private static string BuildServiceURL(string url, string suffix)
        {
            // QA needs to change the reg server url (28 May 2015)
            if (url.ToLower().Contains(".svc") == false)
            {
                // TrimEnd removes every trailing slash before the suffix is added, so "x//"
                // becomes "x/Registration/Registration.svc"; a URL with ".svc" anywhere, in any
                // case, is returned unchanged.
                url = url.TrimEnd('/');
                url = url + suffix;
            }

            return url;
        }

        public static RegistrationInfo GetRegistrationInfo(ObjectContext objectContext)
        {
         
            // Any call reaching GetRegistrationInfo may change ReplicationServer, including
            // GetRegistrationSettings.
            var registrationInfo = JobScheduler.GetRegistrationInfoForJobs(objectContext);
            
            if (registrationInfo.ReplicationMode == ReplicationMode.ReplicationServer)
            {
                ReplicationServer = true;
            }
            else if (ServerRuntimeContext.CurrentRuntimeContext?.ReplicationClients.Count > 0)
            {
                // replication clients have control databases for the master server
                if (ServerRuntimeContext.CurrentRuntimeContext.ReplicationClients[0].Server.PrmDatabase.Database == PRMServerContext.CurrentMaster.PrmDatabase.Database)
                {
                    ReplicationServer = true;
                }
            }
            return registrationInfo;
        }

        /// <summary>
        /// Returns the registration details without starting registration; overrideJobEngine forces
        /// IsJobEngineRunning to true.
        /// </summary>
        public RegistrationInfoDto GetRegistrationSettings(IDBContext dbContext, bool overrideJobEngine = false)
        {
            using (ObjectContext objectContext = dbContext.GetObjectContext("Mobile Web API Startup Job"))
            {
                PracticeSettingsFactory practiceSettingsFactory = new PracticeSettingsFactory(objectContext);

                // Takes the state of the first practice settings object's main address, or null
                // when there are none.
                string practiceState = practiceSettingsFactory.FindAllObjects().Select(x => x.MainAddress.State).FirstOrDefault();

                RegistrationInfo registrationInfo = GetRegistrationInfo(objectContext);

                // IsJobEngineRunning is true only when overrideJobEngine is set, or when the job
                // engine is Active and the replication mode is None.
                RegistrationInfoDto registrationInfoDto = new RegistrationInfoDto
                {
                    CustomerName = registrationInfo.CustomerName,
                    CustomerNumber = registrationInfo.CustomerNumber,
                    DatabaseName = dbContext.Database,
                    ServerName = dbContext.Server,
                    PracticeState = practiceState,
                    IsTestLicense = registrationInfo.TestLicense,
                    IsJobEngineRunning = overrideJobEngine || ((JobScheduler.JobEngineCheck(dbContext) == JobScheduler.JobEngineState.Active) && (registrationInfo.ReplicationMode == ReplicationMode.None))
                };

                return registrationInfoDto;
            }
        }

        // This method figures out what type of error reports to send and sends them.
        private static bool SendErrorReports(IDBContext dbContext, RegistrationInfo registrationInfo)
        {
            // Each pass pulls up to five reports and uploads them; the loop ends when none remain,
            // when the service returns false, or when an exception occurs.
            bool allSent = false;

            while (allSent == false)
            {
                // A fresh document on each pass makes each upload hold only that batch.
                XmlDocument xml = new XmlDocument();

                try
                {
                    XmlElement root = xml.CreateElement("Root");
                    xml.AppendChild(root);

                    {
                        using (SqlConnection cn = new SqlConnection(dbContext.ConnectString))
                        {
                            cn.Open();

                            using (SqlCommand cmd = new SqlCommand("PRMErrorReportXML", cn))
                            {
                                // The stored procedure may run for up to 300 seconds before the
                                // command times out.
                                cmd.CommandTimeout = 300;
                                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                                cmd.Parameters.Add("@count", System.Data.SqlDbType.Int).Value = 5;

                                XmlReader reader = cmd.ExecuteXmlReader();
                                reader.Read();
                                // ReadNode returns null when the procedure produced no XML, which
                                // is the signal that no reports are left.
                                XmlNode node = xml.ReadNode(reader);

                                if (node == null)
                                {
                                    // If there are no errors found to send, return true to quit sending them.
                                    allSent = true;
                                    // Leaving the loop here makes the method return true.
                                    break;
                                }

                                xml.DocumentElement.AppendChild(node);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception text goes into a CDATA section only so that it appears in the
                    // logged XML; nothing is uploaded.
                    XmlElement root = xml.CreateElement("Exception");  
                    xml.DocumentElement.AppendChild(root);
                    XmlCDataSection element = xml.CreateCDataSection(ex.ToString());
                    root.AppendChild(element);
                    Logging.LogException($"SendErrorReports Exception: {xml.InnerXml.ToString()}", ex);
                    allSent = true; // Prevent loop on failure to send
                    // Returning false makes CallRegistration report the whole run as failed.
                    return false;
                }

                try
                {
                    // Build an XML to add some metadata like customer name to the error reports.
                    XmlDocument metadataXml = new XmlDocument();
                    XmlElement metadataRoot = metadataXml.CreateElement("Root");
                    metadataXml.AppendChild(metadataRoot);

                    // The customer name goes in a SiteInfo attribute, so the service can tell
                    // which site sent the batch.
                    XmlElement siteInfoElement = metadataXml.CreateElement("SiteInfo");
                    siteInfoElement.SetAttribute("CustomerName", registrationInfo.CustomerName);
                    metadataXml.DocumentElement.AppendChild(siteInfoElement);

                    string url = BuildServiceURL(registrationInfo.URL, REGISTRATION_URL_SUFFIX);

                    // A new client for each batch, disposed as soon as its upload finishes.
                    using (RegistrationClient proxy = RegistrationClientFactory(url))
                    {
                        bool uploaded = proxy.SaveErrorReports(xml.InnerXml, metadataXml.InnerXml);

                        if (uploaded)
                        {
                            Logging.MyLogger.Debug("SendErrorReports Uploaded 5 reports");
                        }
                        else
                        {
                            Logging.MyLogger.Debug("SendErrorReports failed uploading.");
                            allSent = true;
                            // A false result from the service ends the loop, yet the method still
                            // returns true; only exceptions count as failure here.
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logging.LogException("SendErrorReports LS:", ex);
                    allSent = true;
                    return false;
                }
            }

            return true;
        }

        private static RegistrationClient RegistrationClientFactory(string URL)
        {
            // The endpoint configuration name is the interface name "IRegistration", and the
            // remote address is the URL built earlier.
            RegistrationClient service = new RegistrationClient(typeof(IRegistration).Name, URL);
            return service;
        }

        /// <summary>
        /// Perform the registration call to the app server.
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="forTest"></param>
        /// <returns></returns>
        public static bool CallRegistration(IDBContext dbContext, bool forTest)
        {
            RegistrationInfo registrationInfo;
            // Reading here refreshes ReplicationServer before the check that follows.
            using (ObjectContext objectContext = dbContext.GetObjectContext("FrameworkBO.WebServices.CallRegistration1"))
            {
                registrationInfo = GetRegistrationInfo(objectContext);
            }

            // If we are knowingly a replication server nothing needs to be done on this server so stop the loop
            if(ReplicationServer)
            {
                // Because the flag never resets, every later call returns false too, and
                // RegistrationStartupTask then waits 24 hours between runs.
                return false;
            }

            // If we are a replication client database either the replication server should be doing
            // the registration or use overrideJobEngine if we need to do it from the client.
            if (JobScheduler.JobEngineCheck(dbContext) != JobScheduler.JobEngineState.Active)
            {
                // Registration runs only on a server whose job engine reports Active.
                return false;
            }

            // The license is saved before Start so a change made by the registration step can be
            // detected afterwards.
            string customerLicense = registrationInfo.CustomerLicense;

            //====================================================================
            // this call stack verifies the current date/time is between registration
            //dates and times. If it is, it sends the error reports and updates the license.
            Assembly obj = Assembly.Load("PRMRegistration");
            
            Type registrationLicenseType = TypeResolver.GetTypeWithPartialName("PRMRegistration.License", true);
            // Start is resolved by name at run time and given the connection string, registration
            // info and forTest flag; its return value is cast to bool, so a non-bool result
            // throws.
            bool result = (bool)cyviRix.Framework.Util.VirtualStaticMethodCall.Invoke(registrationLicenseType, "Start", new object[] { dbContext.ConnectString, registrationInfo, forTest });
            //==================================================================

            using (ObjectContext objectContext = dbContext.GetObjectContext("FrameworkBO.WebServices.CallRegistration2"))
            {
                // Read again so the comparison below sees any license that Start stored.
                registrationInfo = GetRegistrationInfo(objectContext);
            }

            bool bOk = true;
            
            // Error reports are sent even when Start returned false.
            bool allSent = SendErrorReports(dbContext, registrationInfo);
            
            // A nonzero CompareTo means the license text changed; it is then processed with the
            // new and old values.
            if (customerLicense.CompareTo(registrationInfo.CustomerLicense) != 0)
            {
                bOk = LicensedProducts.CallProcessLicense(dbContext.DBContextString, registrationInfo.CustomerLicense, customerLicense);
            }
   
            // All three must hold; for example, Start true with reports sent and no license change
            // gives true, while any failed step gives false.
            return (result && allSent && bOk);
        }
    }
}
