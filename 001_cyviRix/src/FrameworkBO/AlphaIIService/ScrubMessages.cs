/*
 * Message contracts for the Scrub call. A request carries one body object, and a response carries
 * one body whose only member is the ScrubResult string. WCF writes each Body as the SOAP body.
 */
namespace FrameworkBO.AlphaIIService {
    using System;

    // The request and response messages of the AlphaII Scrub operation (wrapped SOAP messages around
    // ScrubRequestBody and ScrubResponseBody), as the service reference generates them.

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ScrubRequest {
        /// <summary>
        /// IsWrapped is false, so this member alone becomes the body element, named Scrub in the
        /// alphaii namespace. Renaming it changes what goes on the wire.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Scrub", Namespace="https://services.alphaii.net/", Order=0)]
        public ScrubRequestBody Body;

        public ScrubRequest() {
        }

        public ScrubRequest(ScrubRequestBody Body) {
            this.Body = Body;
        }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ScrubResponse {
        /// <summary>
        /// The element name ScrubResponse, not the field name Body, is what the reply must contain
        /// for Body to be filled.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ScrubResponse", Namespace="https://services.alphaii.net/", Order=0)]
        public ScrubResponseBody Body;

        public ScrubResponse() {
        }

        public ScrubResponse(ScrubResponseBody Body) {
            this.Body = Body;
        }
    }

    [System.Runtime.Serialization.DataContractAttribute(Namespace="https://services.alphaii.net/")]
    public class ScrubResponseBody {
        /// <summary>
        /// EmitDefaultValue=false leaves out the ScrubResult element when it is null, and a missing
        /// element reads back as null.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string ScrubResult;

        public ScrubResponseBody() {
        }

        public ScrubResponseBody(string ScrubResult) {
            this.ScrubResult = ScrubResult;
        }
    }
}
