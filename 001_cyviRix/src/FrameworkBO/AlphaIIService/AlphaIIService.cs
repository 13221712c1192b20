using System.ServiceModel;
using System.ServiceModel.Configuration;
using System.Runtime.Serialization;
using System.Diagnostics;
namespace FrameworkBO.AlphaIIService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="https://services.alphaii.net/")]
    public class ScrubRequestBody {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string EDIServer;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string Submitter;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string UID;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string PW;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string RPTType;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string EDIData;
        
        public ScrubRequestBody() {
        }
        
        public ScrubRequestBody(string EDIServer, string Submitter, string UID, string PW, string RPTType, string EDIData) {
            this.EDIServer = EDIServer;
            this.Submitter = Submitter;
            this.UID = UID;
            this.PW = PW;
            this.RPTType = RPTType;
            this.EDIData = EDIData;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ScrubMethodSoapClient : System.ServiceModel.ClientBase<ScrubMethodSoap>, ScrubMethodSoap {
        
        public ScrubMethodSoapClient() {
        }
        
        public ScrubMethodSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ScrubMethodSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ScrubMethodSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ScrubMethodSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public string Scrub(string EDIServer, string Submitter, string UID, string PW, string RPTType, string EDIData) {
            ScrubRequest inValue = new ScrubRequest();
            inValue.Body = new ScrubRequestBody();
            inValue.Body.EDIServer = EDIServer;
            inValue.Body.Submitter = Submitter;
            inValue.Body.UID = UID;
            inValue.Body.PW = PW;
            inValue.Body.RPTType = RPTType;
            inValue.Body.EDIData = EDIData;
            ScrubResponse retVal = ((ScrubMethodSoap)(this)).Scrub(inValue);
            return retVal.Body.ScrubResult;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ScrubResponse ScrubMethodSoap.Scrub(ScrubRequest request) {
            return base.Channel.Scrub(request);
        }
    }
}
