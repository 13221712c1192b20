using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace FrameworkBO.D1_PESService
{
    /// <summary>
    /// Service contract of the DiagnosisOne patient evaluation service (PES): evaluates zipped CDA batches and
    /// publishes and retrieves rule catalogs.
    /// </summary>
    [ServiceContract(ConfigurationName = "D1_PESService.D1_PES")]
    public interface D1_PES
    {
        [OperationContract]
        [XmlSerializerFormat]
        void evaluatePatient_hl7_v3_cda_r2_batch_mtom(string catalogName, ref byte[] zippedBatch);

        [OperationContract]
        [XmlSerializerFormat]
        d1_ack publishPublicSimpleCatalog(d1_public_simple_catalog d1_public_simple_catalog);

        [OperationContract]
        [XmlSerializerFormat]
        retrievePublicCatalogResponse retrievePublicCatalog(string catalogCode);
    }

    /// <summary>WCF client of the DiagnosisOne patient evaluation service.</summary>
    public class D1_PESClient : ClientBase<D1_PES>, D1_PES
    {
        /// <summary>
        /// The endpoint of the service reference's configuration: basic HTTP with MTOM and Basic credentials; the
        /// caller sets the address.
        /// </summary>
        public D1_PESClient() : base(DefaultBinding(), new EndpointAddress("http://localhost/D1_PES")) { }

        public D1_PESClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        private static BasicHttpBinding DefaultBinding()
        {
            var binding = new BasicHttpBinding { Name = "D1_PES", MessageEncoding = WSMessageEncoding.Mtom };
            binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;
            return binding;
        }

        public void evaluatePatient_hl7_v3_cda_r2_batch_mtom(string catalogName, ref byte[] zippedBatch)
        {
            Channel.evaluatePatient_hl7_v3_cda_r2_batch_mtom(catalogName, ref zippedBatch);
        }

        public d1_ack publishPublicSimpleCatalog(d1_public_simple_catalog d1_public_simple_catalog)
        {
            return Channel.publishPublicSimpleCatalog(d1_public_simple_catalog);
        }

        public retrievePublicCatalogResponse retrievePublicCatalog(string catalogCode)
        {
            return Channel.retrievePublicCatalog(catalogCode);
        }
    }

    /// <summary>The service's acknowledgement; TYPE says how the request came out.</summary>
    public class d1_ack
    {
        public ACKTYPE TYPE { get; set; }
    }

    /// <summary>Acknowledgement kinds: S for success, RESULT when data comes back with it.</summary>
    public enum ACKTYPE
    {
        S,
        RESULT
    }

    /// <summary>Request to publish a provider's simple rule catalog.</summary>
    public class publishPublicSimpleCatalog
    {
        public d1_public_simple_catalog d1_public_simple_catalog { get; set; }
    }

    /// <summary>A simple rule catalog: the catalog's row and the first-version ids of its rules.</summary>
    public class d1_public_simple_catalog
    {
        public d1_public_simple_catalogD1_public_simple_rule_catalogRow d1_public_simple_rule_catalogRow { get; set; }
        public string[] RULEFIRSTVERSIONID { get; set; }
    }

    public class d1_public_simple_catalogD1_public_simple_rule_catalogRow
    {
        public string CODE { get; set; }
        public string NAME { get; set; }
        public string DESCRIPTION { get; set; }
    }

    /// <summary>Reply of a catalog retrieval: the acknowledgement and the catalog.</summary>
    public class retrievePublicCatalogResponse
    {
        public d1_ack D1Ack { get; set; }
        public d1_public_catalog d1PublicCatalog { get; set; }
    }

    public class d1_public_catalog
    {
        public object[] d1_public_rule { get; set; }
    }
}
