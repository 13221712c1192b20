using System.ServiceModel;
using System.ServiceModel.Configuration;
using System.Diagnostics;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Net.Http;
namespace FrameworkBO.BeaconService
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class LbsIntegClient : System.ServiceModel.ClientBase<FrameworkBO.BeaconService.LbsInteg>, FrameworkBO.BeaconService.LbsInteg
    {
        public LbsIntegClient() { }
        public LbsIntegClient(string endpointConfigurationName) : base(endpointConfigurationName) { }
        public LbsIntegClient(string endpointConfigurationName, string remoteAddress) : base(endpointConfigurationName, remoteAddress) { }
        public LbsIntegClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : base(endpointConfigurationName, remoteAddress) { }
        public LbsIntegClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress) { }
        public FrameworkBO.BeaconService.GetPDSTestsResponse GetPDSTests(string[] GetPDSTestsRequest1)
        {
            FrameworkBO.BeaconService.GetPDSTestsRequest inValue = new FrameworkBO.BeaconService.GetPDSTestsRequest();
            inValue.GetPDSTestsRequest1 = GetPDSTestsRequest1;
            FrameworkBO.BeaconService.GetPDSTestsResponse1 retVal = ((FrameworkBO.BeaconService.LbsInteg)(this)).GetPDSTests(inValue);
            return retVal.GetPDSTestsResponse;
        }

        public System.Threading.Tasks.Task<FrameworkBO.BeaconService.GetPDSTestsResponse1> GetPDSTestsAsync(string[] GetPDSTestsRequest1)
        {
            FrameworkBO.BeaconService.GetPDSTestsRequest inValue = new FrameworkBO.BeaconService.GetPDSTestsRequest();
            inValue.GetPDSTestsRequest1 = GetPDSTestsRequest1;
            return ((FrameworkBO.BeaconService.LbsInteg)(this)).GetPDSTestsAsync(inValue);
        }

        public FrameworkBO.BeaconService.GetCaseDetailsResponse GetCaseDetails(FrameworkBO.BeaconService.GetCaseDetailsRequest GetCaseDetailsRequest)
        {
            FrameworkBO.BeaconService.GetCaseDetailsRequest1 inValue = new FrameworkBO.BeaconService.GetCaseDetailsRequest1();
            inValue.GetCaseDetailsRequest = GetCaseDetailsRequest;
            FrameworkBO.BeaconService.GetCaseDetailsResponse1 retVal = ((FrameworkBO.BeaconService.LbsInteg)(this)).GetCaseDetails(inValue);
            return retVal.GetCaseDetailsResponse;
        }

        public System.Threading.Tasks.Task<FrameworkBO.BeaconService.GetCaseDetailsResponse1> GetCaseDetailsAsync(FrameworkBO.BeaconService.GetCaseDetailsRequest GetCaseDetailsRequest)
        {
            FrameworkBO.BeaconService.GetCaseDetailsRequest1 inValue = new FrameworkBO.BeaconService.GetCaseDetailsRequest1();
            inValue.GetCaseDetailsRequest = GetCaseDetailsRequest;
            return ((FrameworkBO.BeaconService.LbsInteg)(this)).GetCaseDetailsAsync(inValue);
        }

        public FrameworkBO.BeaconService.MemberEligibilityResponse MemberEligibility(FrameworkBO.BeaconService.MemberEligibilityRequest MemberEligibilityRequest)
        {
            FrameworkBO.BeaconService.MemberEligibilityRequest1 inValue = new FrameworkBO.BeaconService.MemberEligibilityRequest1();
            inValue.MemberEligibilityRequest = MemberEligibilityRequest;
            FrameworkBO.BeaconService.MemberEligibilityResponse1 retVal = ((FrameworkBO.BeaconService.LbsInteg)(this)).MemberEligibility(inValue);
            return retVal.MemberEligibilityResponse;
        }

        public System.Threading.Tasks.Task<FrameworkBO.BeaconService.MemberEligibilityResponse1> MemberEligibilityAsync(FrameworkBO.BeaconService.MemberEligibilityRequest MemberEligibilityRequest)
        {
            FrameworkBO.BeaconService.MemberEligibilityRequest1 inValue = new FrameworkBO.BeaconService.MemberEligibilityRequest1();
            inValue.MemberEligibilityRequest = MemberEligibilityRequest;
            return ((FrameworkBO.BeaconService.LbsInteg)(this)).MemberEligibilityAsync(inValue);
        }

        public FrameworkBO.BeaconService.EchoResponse Echo(FrameworkBO.BeaconService.EchoRequest EchoRequest)
        {
            FrameworkBO.BeaconService.EchoRequest1 inValue = new FrameworkBO.BeaconService.EchoRequest1();
            inValue.EchoRequest = EchoRequest;
            FrameworkBO.BeaconService.EchoResponse1 retVal = ((FrameworkBO.BeaconService.LbsInteg)(this)).Echo(inValue);
            return retVal.EchoResponse;
        }

        public System.Threading.Tasks.Task<FrameworkBO.BeaconService.EchoResponse1> EchoAsync(FrameworkBO.BeaconService.EchoRequest EchoRequest)
        {
            FrameworkBO.BeaconService.EchoRequest1 inValue = new FrameworkBO.BeaconService.EchoRequest1();
            inValue.EchoRequest = EchoRequest;
            return ((FrameworkBO.BeaconService.LbsInteg)(this)).EchoAsync(inValue);
        }
        
        public FrameworkBO.BeaconService.GetTestOutcomesResponse GetTestOutcomes(FrameworkBO.BeaconService.GetTestOutcomesRequest GetTestOutcomesRequest)
        {
            FrameworkBO.BeaconService.GetTestOutcomesRequest1 inValue = new FrameworkBO.BeaconService.GetTestOutcomesRequest1();
            inValue.GetTestOutcomesRequest = GetTestOutcomesRequest;
            FrameworkBO.BeaconService.GetTestOutcomesResponse1 retVal = ((FrameworkBO.BeaconService.LbsInteg)(this)).GetTestOutcomes(inValue);
            return retVal.GetTestOutcomesResponse;
        }

        public System.Threading.Tasks.Task<FrameworkBO.BeaconService.GetTestOutcomesResponse1> GetTestOutcomesAsync(FrameworkBO.BeaconService.GetTestOutcomesRequest GetTestOutcomesRequest)
        {
            FrameworkBO.BeaconService.GetTestOutcomesRequest1 inValue = new FrameworkBO.BeaconService.GetTestOutcomesRequest1();
            inValue.GetTestOutcomesRequest = GetTestOutcomesRequest;
            return ((FrameworkBO.BeaconService.LbsInteg)(this)).GetTestOutcomesAsync(inValue);
        }

        public FrameworkBO.BeaconService.GetPdfAndTestOutcomesResponse GetPdfAndTestOutcomes(FrameworkBO.BeaconService.GetPdfAndTestOutcomesRequest GetPdfAndTestOutcomesRequest)
        {
            FrameworkBO.BeaconService.GetPdfAndTestOutcomesRequest1 inValue = new FrameworkBO.BeaconService.GetPdfAndTestOutcomesRequest1();
            inValue.GetPdfAndTestOutcomesRequest = GetPdfAndTestOutcomesRequest;
            FrameworkBO.BeaconService.GetPdfAndTestOutcomesResponse1 retVal = ((FrameworkBO.BeaconService.LbsInteg)(this)).GetPdfAndTestOutcomes(inValue);
            return retVal.GetPdfAndTestOutcomesResponse;
        }

        public System.Threading.Tasks.Task<FrameworkBO.BeaconService.GetPdfAndTestOutcomesResponse1> GetPdfAndTestOutcomesAsync(FrameworkBO.BeaconService.GetPdfAndTestOutcomesRequest GetPdfAndTestOutcomesRequest)
        {
            FrameworkBO.BeaconService.GetPdfAndTestOutcomesRequest1 inValue = new FrameworkBO.BeaconService.GetPdfAndTestOutcomesRequest1();
            inValue.GetPdfAndTestOutcomesRequest = GetPdfAndTestOutcomesRequest;
            return ((FrameworkBO.BeaconService.LbsInteg)(this)).GetPdfAndTestOutcomesAsync(inValue);
        }
        
        public FrameworkBO.BeaconService.GetPdfOutcomeSummaryResponse GetPdfOutcomeSummary(FrameworkBO.BeaconService.GetPdfOutcomeSummaryRequest GetPdfOutcomeSummaryRequest)
        {
            FrameworkBO.BeaconService.GetPdfOutcomeSummaryRequest1 inValue = new FrameworkBO.BeaconService.GetPdfOutcomeSummaryRequest1();
            inValue.GetPdfOutcomeSummaryRequest = GetPdfOutcomeSummaryRequest;
            FrameworkBO.BeaconService.GetPdfOutcomeSummaryResponse1 retVal = ((FrameworkBO.BeaconService.LbsInteg)(this)).GetPdfOutcomeSummary(inValue);
            return retVal.GetPdfOutcomeSummaryResponse;
        }

        public System.Threading.Tasks.Task<FrameworkBO.BeaconService.GetPdfOutcomeSummaryResponse1> GetPdfOutcomeSummaryAsync(FrameworkBO.BeaconService.GetPdfOutcomeSummaryRequest GetPdfOutcomeSummaryRequest)
        {
            FrameworkBO.BeaconService.GetPdfOutcomeSummaryRequest1 inValue = new FrameworkBO.BeaconService.GetPdfOutcomeSummaryRequest1();
            inValue.GetPdfOutcomeSummaryRequest = GetPdfOutcomeSummaryRequest;
            return ((FrameworkBO.BeaconService.LbsInteg)(this)).GetPdfOutcomeSummaryAsync(inValue);
        }
        
        public FrameworkBO.BeaconService.GetServicingLabListResponse GetServicingLabList(string[] GetServicingLabListRequest1)
        {
            FrameworkBO.BeaconService.GetServicingLabListRequest inValue = new FrameworkBO.BeaconService.GetServicingLabListRequest();
            inValue.GetServicingLabListRequest1 = GetServicingLabListRequest1;
            FrameworkBO.BeaconService.GetServicingLabListResponse1 retVal = ((FrameworkBO.BeaconService.LbsInteg)(this)).GetServicingLabList(inValue);
            return retVal.GetServicingLabListResponse;
        }

        public System.Threading.Tasks.Task<FrameworkBO.BeaconService.GetServicingLabListResponse1> GetServicingLabListAsync(string[] GetServicingLabListRequest1)
        {
            FrameworkBO.BeaconService.GetServicingLabListRequest inValue = new FrameworkBO.BeaconService.GetServicingLabListRequest();
            inValue.GetServicingLabListRequest1 = GetServicingLabListRequest1;
            return ((FrameworkBO.BeaconService.LbsInteg)(this)).GetServicingLabListAsync(inValue);
        }
        
        public FrameworkBO.BeaconService.MaintainCaseResponse MaintainCase(FrameworkBO.BeaconService.MaintainCaseRequest MaintainCaseRequest)
        {
            FrameworkBO.BeaconService.MaintainCaseRequest1 inValue = new FrameworkBO.BeaconService.MaintainCaseRequest1();
            inValue.MaintainCaseRequest = MaintainCaseRequest;
            FrameworkBO.BeaconService.MaintainCaseResponse1 retVal = ((FrameworkBO.BeaconService.LbsInteg)(this)).MaintainCase(inValue);
            return retVal.MaintainCaseResponse;
        }

        public System.Threading.Tasks.Task<FrameworkBO.BeaconService.MaintainCaseResponse1> MaintainCaseAsync(FrameworkBO.BeaconService.MaintainCaseRequest MaintainCaseRequest)
        {
            FrameworkBO.BeaconService.MaintainCaseRequest1 inValue = new FrameworkBO.BeaconService.MaintainCaseRequest1();
            inValue.MaintainCaseRequest = MaintainCaseRequest;
            return ((FrameworkBO.BeaconService.LbsInteg)(this)).MaintainCaseAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        FrameworkBO.BeaconService.GetPDSTestsResponse1 FrameworkBO.BeaconService.LbsInteg.GetPDSTests(FrameworkBO.BeaconService.GetPDSTestsRequest request)
        {
            return base.Channel.GetPDSTests(request);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<FrameworkBO.BeaconService.GetPDSTestsResponse1> FrameworkBO.BeaconService.LbsInteg.GetPDSTestsAsync(FrameworkBO.BeaconService.GetPDSTestsRequest request)
        {
            return base.Channel.GetPDSTestsAsync(request);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        FrameworkBO.BeaconService.GetCaseDetailsResponse1 FrameworkBO.BeaconService.LbsInteg.GetCaseDetails(FrameworkBO.BeaconService.GetCaseDetailsRequest1 request)
        {
            return base.Channel.GetCaseDetails(request);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<FrameworkBO.BeaconService.GetCaseDetailsResponse1> FrameworkBO.BeaconService.LbsInteg.GetCaseDetailsAsync(FrameworkBO.BeaconService.GetCaseDetailsRequest1 request)
        {
            return base.Channel.GetCaseDetailsAsync(request);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        FrameworkBO.BeaconService.MemberEligibilityResponse1 FrameworkBO.BeaconService.LbsInteg.MemberEligibility(FrameworkBO.BeaconService.MemberEligibilityRequest1 request)
        {
            return base.Channel.MemberEligibility(request);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<FrameworkBO.BeaconService.MemberEligibilityResponse1> FrameworkBO.BeaconService.LbsInteg.MemberEligibilityAsync(FrameworkBO.BeaconService.MemberEligibilityRequest1 request)
        {
            return base.Channel.MemberEligibilityAsync(request);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        FrameworkBO.BeaconService.EchoResponse1 FrameworkBO.BeaconService.LbsInteg.Echo(FrameworkBO.BeaconService.EchoRequest1 request)
        {
            return base.Channel.Echo(request);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<FrameworkBO.BeaconService.EchoResponse1> FrameworkBO.BeaconService.LbsInteg.EchoAsync(FrameworkBO.BeaconService.EchoRequest1 request)
        {
            return base.Channel.EchoAsync(request);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        FrameworkBO.BeaconService.GetTestOutcomesResponse1 FrameworkBO.BeaconService.LbsInteg.GetTestOutcomes(FrameworkBO.BeaconService.GetTestOutcomesRequest1 request)
        {
            return base.Channel.GetTestOutcomes(request);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<FrameworkBO.BeaconService.GetTestOutcomesResponse1> FrameworkBO.BeaconService.LbsInteg.GetTestOutcomesAsync(FrameworkBO.BeaconService.GetTestOutcomesRequest1 request)
        {
            return base.Channel.GetTestOutcomesAsync(request);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        FrameworkBO.BeaconService.GetPdfAndTestOutcomesResponse1 FrameworkBO.BeaconService.LbsInteg.GetPdfAndTestOutcomes(FrameworkBO.BeaconService.GetPdfAndTestOutcomesRequest1 request)
        {
            return base.Channel.GetPdfAndTestOutcomes(request);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<FrameworkBO.BeaconService.GetPdfAndTestOutcomesResponse1> FrameworkBO.BeaconService.LbsInteg.GetPdfAndTestOutcomesAsync(FrameworkBO.BeaconService.GetPdfAndTestOutcomesRequest1 request)
        {
            return base.Channel.GetPdfAndTestOutcomesAsync(request);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        FrameworkBO.BeaconService.GetPdfOutcomeSummaryResponse1 FrameworkBO.BeaconService.LbsInteg.GetPdfOutcomeSummary(FrameworkBO.BeaconService.GetPdfOutcomeSummaryRequest1 request)
        {
            return base.Channel.GetPdfOutcomeSummary(request);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<FrameworkBO.BeaconService.GetPdfOutcomeSummaryResponse1> FrameworkBO.BeaconService.LbsInteg.GetPdfOutcomeSummaryAsync(FrameworkBO.BeaconService.GetPdfOutcomeSummaryRequest1 request)
        {
            return base.Channel.GetPdfOutcomeSummaryAsync(request);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        FrameworkBO.BeaconService.GetServicingLabListResponse1 FrameworkBO.BeaconService.LbsInteg.GetServicingLabList(FrameworkBO.BeaconService.GetServicingLabListRequest request)
        {
            return base.Channel.GetServicingLabList(request);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<FrameworkBO.BeaconService.GetServicingLabListResponse1> FrameworkBO.BeaconService.LbsInteg.GetServicingLabListAsync(FrameworkBO.BeaconService.GetServicingLabListRequest request)
        {
            return base.Channel.GetServicingLabListAsync(request);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        FrameworkBO.BeaconService.MaintainCaseResponse1 FrameworkBO.BeaconService.LbsInteg.MaintainCase(FrameworkBO.BeaconService.MaintainCaseRequest1 request)
        {
            return base.Channel.MaintainCase(request);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<FrameworkBO.BeaconService.MaintainCaseResponse1> FrameworkBO.BeaconService.LbsInteg.MaintainCaseAsync(FrameworkBO.BeaconService.MaintainCaseRequest1 request)
        {
            return base.Channel.MaintainCaseAsync(request);
        }
    }
}
