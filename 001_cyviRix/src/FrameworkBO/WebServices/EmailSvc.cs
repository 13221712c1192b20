/*
 * Sends support-monitor messages and ordinary emails by wrapping them in a small XML document and
 * passing it to a remote email WCF service. The service address comes from the site's registration
 * info, and BuildServiceURL completes it. SupportMonitor turns every failure into a false result
 * and logs it. SendEmail logs a failure and rethrows it.
 */
using System;
using System.Linq;
using log4net;
using cyviRix.Framework.Util;
using Neo;
using Neo.Core;

namespace FrameworkBO.WebServices
{
    public class EmailSvc : cyviRix.FrameworkBO.Interfaces.IEmailSvc
    {
        public static string EMAILSERVICE_URL_SUFFIX = "/DataService/EmailService.svc";
        public static string BuildServiceURL(string url, string suffix)
        {
            if (!url.ToLower().Contains(".svc"))
            {
                url = url.TrimEnd('/');
                url += suffix;
            }
            return url;
        }
        public static bool SupportMonitor(cyviRix.Framework.Interfaces.IDBContext dbContext, string source, string message, ILog logger)
        {
            bool ret = true;
            try
            {
                using (ObjectContext oc = dbContext.GetObjectContext("EmailSvc.SupportMonitor", true, null))
                {
                    // Under a test license nothing is sent, and the call still reports success.
                    if(RegistrationSvc.GetRegistrationInfo(oc).TestLicense)
                    {
                        return true;
                    }
                    // The site identity combines the registered customer name with the local
                    // machine name, so the receiver can tell servers of one customer apart.
                    string siteID = RegistrationSvc.GetRegistrationInfo(oc).CustomerName + " - " + System.Environment.MachineName;
                                        
                    System.Xml.XmlDocument monitorXML = new System.Xml.XmlDocument();
                    System.Xml.XmlElement monitorRoot = monitorXML.CreateElement("Root");
                    monitorXML.AppendChild(monitorRoot);

                    System.Xml.XmlElement monitorInfo = monitorXML.CreateElement("MonitorInfo");
                    monitorInfo.SetAttribute("SiteIdentity", siteID);
                    monitorInfo.SetAttribute("Source", source);
                    monitorXML.DocumentElement.AppendChild(monitorInfo);
                    
                    System.Xml.XmlElement monitorMessage = monitorXML.CreateElement("Message");
                    monitorXML.DocumentElement.AppendChild(monitorMessage);
                    // The message goes into a CDATA section, so markup in it is sent as text
                    // instead of being parsed as XML.
                    System.Xml.XmlCDataSection cdata = monitorXML.CreateCDataSection(message);                    
                    monitorMessage.AppendChild(cdata);
                 
                    // The endpoint configuration is chosen by the service interface's type name,
                    // while the address comes from the registered URL.
                    using (FrameworkBO.EmailService.EmailServiceInterfaceClient client = new FrameworkBO.EmailService.EmailServiceInterfaceClient(typeof(FrameworkBO.EmailService.EmailServiceInterface).Name, BuildServiceURL(RegistrationSvc.GetRegistrationInfo(oc).URL, EMAILSERVICE_URL_SUFFIX)))
                    {
                        client.SendEmail(RegistrationSvc.GetRegistrationInfo(oc).CustomerName, RegistrationSvc.GetRegistrationInfo(oc).CustomerNumber, RegistrationSvc.GetRegistrationInfo(oc).CustomerUid, monitorXML.InnerXml);
                    }
                }
                                    
                
            }            
            catch (Exception ex)
            {
                // Any failure, including a failure to read the registration or to reach the
                // service, is reported as false and not thrown.
                ret = false;
                if (logger != null)
                    Logging.LogException(logger, ex.Message, ex);
                else
                    Logging.LogException(ex.Message, ex);
            }
            return ret;
        }
        public bool SendEmail(ObjectContext oc, string mailFrom, string mailTo, string subject, string body, bool isBodyHtml)
        {

            try
            {
                ApplicationServer.Interfaces.RegistrationInfo ri = RegistrationSvc.GetRegistrationInfo(oc);                                
                System.Xml.XmlDocument emailXML = new System.Xml.XmlDocument();
                System.Xml.XmlElement emailRoot = emailXML.CreateElement("Root");
                emailXML.AppendChild(emailRoot);

                System.Xml.XmlElement monitorInfo = emailXML.CreateElement("StandardEmail");
                monitorInfo.SetAttribute("EmailTo", mailTo);
                monitorInfo.SetAttribute("EmailFrom", mailFrom);
                monitorInfo.SetAttribute("Subject", subject);
                // IsBodyHtml is sent as the text of the bool, "True" or "False".
                monitorInfo.SetAttribute("IsBodyHtml", isBodyHtml.ToString());
                emailXML.DocumentElement.AppendChild(monitorInfo);

                System.Xml.XmlElement monitorMessage = emailXML.CreateElement("Message");
                emailXML.DocumentElement.AppendChild(monitorMessage);
                System.Xml.XmlCDataSection cdata = emailXML.CreateCDataSection(body);
                monitorMessage.AppendChild(cdata);
                
                using (FrameworkBO.EmailService.EmailServiceInterfaceClient client = new FrameworkBO.EmailService.EmailServiceInterfaceClient(typeof(FrameworkBO.EmailService.EmailServiceInterface).Name, BuildServiceURL(ri.URL, EMAILSERVICE_URL_SUFFIX)))
                {
                    client.SendEmail(ri.CustomerName, ri.CustomerNumber, ri.CustomerUid, emailXML.InnerXml);
                }                
                // True means only that the service call returned without an exception.
                return true;
            }            
            catch (Exception ex)
            {
                Logging.LogException(ex.Message, ex);
                // Unlike SupportMonitor, failures reach the caller after they are logged.
                throw;
            }
        }
    }

  
    
}
