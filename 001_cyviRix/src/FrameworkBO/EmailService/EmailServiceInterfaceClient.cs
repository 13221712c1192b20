using System;
using System.ServiceModel;

namespace FrameworkBO.EmailService
{
    /// <summary>
    /// Service contract of the registration server's e-mail service: sends the e-mail (or support-monitor alert)
    /// described by the XML for the given customer.
    /// </summary>
    [ServiceContract(ConfigurationName = "EmailService.EmailServiceInterface")]
    public interface EmailServiceInterface
    {
        [OperationContract]
        void SendEmail(string customerName, string customerNumber, Guid customerUid, string xml);
    }

    /// <summary>WCF client of EmailServiceInterface.</summary>
    public class EmailServiceInterfaceClient : ClientBase<EmailServiceInterface>, EmailServiceInterface
    {
        public EmailServiceInterfaceClient(string endpointConfigurationName, string remoteAddress) : base(endpointConfigurationName, remoteAddress) { }

        public void SendEmail(string customerName, string customerNumber, Guid customerUid, string xml)
        {
            Channel.SendEmail(customerName, customerNumber, customerUid, xml);
        }
    }
}
