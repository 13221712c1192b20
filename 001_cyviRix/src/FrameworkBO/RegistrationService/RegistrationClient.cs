using System.ServiceModel;

namespace FrameworkBO.RegistrationService
{
    /// <summary>Service contract of the vendor's registration server, as far as the product calls it: error report upload.</summary>
    [ServiceContract(ConfigurationName = "RegistrationService.IRegistration")]
    public interface IRegistration
    {
        [OperationContract]
        bool SaveErrorReports(string errorReportsXml, string metadataXml);
    }

    /// <summary>WCF client of the registration server.</summary>
    public class RegistrationClient : ClientBase<IRegistration>, IRegistration
    {
        public RegistrationClient(string endpointConfigurationName, string remoteAddress) : base(endpointConfigurationName, remoteAddress) { }

        public bool SaveErrorReports(string errorReportsXml, string metadataXml)
        {
            return Channel.SaveErrorReports(errorReportsXml, metadataXml);
        }
    }
}
