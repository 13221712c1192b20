using System.ServiceModel;
using System.Xml.Serialization;

namespace FrameworkBO.BeaconService
{
    /// <summary>Service contract of the Beacon LBS integration web service (lab-benefit checks) that LbsIntegClient calls.</summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(Namespace = "http://www.integ.beaconlbs.com/service/message", ConfigurationName = "BeaconService.LbsInteg")]
    public interface LbsInteg
    {
        [OperationContract(Action = "GetPDSTests", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        GetPDSTestsResponse1 GetPDSTests(GetPDSTestsRequest request);

        [OperationContract(Action = "GetPDSTests", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        System.Threading.Tasks.Task<GetPDSTestsResponse1> GetPDSTestsAsync(GetPDSTestsRequest request);

        [OperationContract(Action = "GetCaseDetails", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        GetCaseDetailsResponse1 GetCaseDetails(GetCaseDetailsRequest1 request);

        [OperationContract(Action = "GetCaseDetails", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        System.Threading.Tasks.Task<GetCaseDetailsResponse1> GetCaseDetailsAsync(GetCaseDetailsRequest1 request);

        [OperationContract(Action = "MemberEligibility", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        MemberEligibilityResponse1 MemberEligibility(MemberEligibilityRequest1 request);

        [OperationContract(Action = "MemberEligibility", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        System.Threading.Tasks.Task<MemberEligibilityResponse1> MemberEligibilityAsync(MemberEligibilityRequest1 request);

        [OperationContract(Action = "Echo", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        EchoResponse1 Echo(EchoRequest1 request);

        [OperationContract(Action = "Echo", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        System.Threading.Tasks.Task<EchoResponse1> EchoAsync(EchoRequest1 request);

        [OperationContract(Action = "GetTestOutcomes", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        GetTestOutcomesResponse1 GetTestOutcomes(GetTestOutcomesRequest1 request);

        [OperationContract(Action = "GetTestOutcomes", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        System.Threading.Tasks.Task<GetTestOutcomesResponse1> GetTestOutcomesAsync(GetTestOutcomesRequest1 request);

        [OperationContract(Action = "GetPdfAndTestOutcomes", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        GetPdfAndTestOutcomesResponse1 GetPdfAndTestOutcomes(GetPdfAndTestOutcomesRequest1 request);

        [OperationContract(Action = "GetPdfAndTestOutcomes", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        System.Threading.Tasks.Task<GetPdfAndTestOutcomesResponse1> GetPdfAndTestOutcomesAsync(GetPdfAndTestOutcomesRequest1 request);

        [OperationContract(Action = "GetPdfOutcomeSummary", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        GetPdfOutcomeSummaryResponse1 GetPdfOutcomeSummary(GetPdfOutcomeSummaryRequest1 request);

        [OperationContract(Action = "GetPdfOutcomeSummary", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        System.Threading.Tasks.Task<GetPdfOutcomeSummaryResponse1> GetPdfOutcomeSummaryAsync(GetPdfOutcomeSummaryRequest1 request);

        [OperationContract(Action = "GetServicingLabList", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        GetServicingLabListResponse1 GetServicingLabList(GetServicingLabListRequest request);

        [OperationContract(Action = "GetServicingLabList", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        System.Threading.Tasks.Task<GetServicingLabListResponse1> GetServicingLabListAsync(GetServicingLabListRequest request);

        [OperationContract(Action = "MaintainCase", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        MaintainCaseResponse1 MaintainCase(MaintainCaseRequest1 request);

        [OperationContract(Action = "MaintainCase", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        System.Threading.Tasks.Task<MaintainCaseResponse1> MaintainCaseAsync(MaintainCaseRequest1 request);
    }

    [MessageContract(IsWrapped = false)]
    public partial class GetPDSTestsRequest
    {
        [MessageBodyMember(Namespace = "http://www.integ.beaconlbs.com/service/message", Order = 0)]
        public string[] GetPDSTestsRequest1;
    }

    [MessageContract(IsWrapped = false)]
    public partial class GetPDSTestsResponse1
    {
        [MessageBodyMember(Namespace = "http://www.integ.beaconlbs.com/service/message", Order = 0)]
        public GetPDSTestsResponse GetPDSTestsResponse;
    }

    [MessageContract(IsWrapped = false)]
    public partial class GetCaseDetailsRequest1
    {
        [MessageBodyMember(Namespace = "http://www.integ.beaconlbs.com/service/message", Order = 0)]
        public GetCaseDetailsRequest GetCaseDetailsRequest;
    }

    [MessageContract(IsWrapped = false)]
    public partial class GetCaseDetailsResponse1
    {
        [MessageBodyMember(Namespace = "http://www.integ.beaconlbs.com/service/message", Order = 0)]
        public GetCaseDetailsResponse GetCaseDetailsResponse;
    }

    [MessageContract(IsWrapped = false)]
    public partial class MemberEligibilityRequest1
    {
        [MessageBodyMember(Namespace = "http://www.integ.beaconlbs.com/service/message", Order = 0)]
        public MemberEligibilityRequest MemberEligibilityRequest;
    }

    [MessageContract(IsWrapped = false)]
    public partial class MemberEligibilityResponse1
    {
        [MessageBodyMember(Namespace = "http://www.integ.beaconlbs.com/service/message", Order = 0)]
        public MemberEligibilityResponse MemberEligibilityResponse;
    }

    [MessageContract(IsWrapped = false)]
    public partial class EchoRequest1
    {
        [MessageBodyMember(Namespace = "http://www.integ.beaconlbs.com/service/message", Order = 0)]
        public EchoRequest EchoRequest;
    }

    [MessageContract(IsWrapped = false)]
    public partial class EchoResponse1
    {
        [MessageBodyMember(Namespace = "http://www.integ.beaconlbs.com/service/message", Order = 0)]
        public EchoResponse EchoResponse;
    }

    [MessageContract(IsWrapped = false)]
    public partial class GetTestOutcomesRequest1
    {
        [MessageBodyMember(Namespace = "http://www.integ.beaconlbs.com/service/message", Order = 0)]
        public GetTestOutcomesRequest GetTestOutcomesRequest;
    }

    [MessageContract(IsWrapped = false)]
    public partial class GetTestOutcomesResponse1
    {
        [MessageBodyMember(Namespace = "http://www.integ.beaconlbs.com/service/message", Order = 0)]
        public GetTestOutcomesResponse GetTestOutcomesResponse;
    }

    [MessageContract(IsWrapped = false)]
    public partial class GetPdfAndTestOutcomesRequest1
    {
        [MessageBodyMember(Namespace = "http://www.integ.beaconlbs.com/service/message", Order = 0)]
        public GetPdfAndTestOutcomesRequest GetPdfAndTestOutcomesRequest;
    }

    [MessageContract(IsWrapped = false)]
    public partial class GetPdfAndTestOutcomesResponse1
    {
        [MessageBodyMember(Namespace = "http://www.integ.beaconlbs.com/service/message", Order = 0)]
        public GetPdfAndTestOutcomesResponse GetPdfAndTestOutcomesResponse;
    }

    [MessageContract(IsWrapped = false)]
    public partial class GetPdfOutcomeSummaryRequest1
    {
        [MessageBodyMember(Namespace = "http://www.integ.beaconlbs.com/service/message", Order = 0)]
        public GetPdfOutcomeSummaryRequest GetPdfOutcomeSummaryRequest;
    }

    [MessageContract(IsWrapped = false)]
    public partial class GetPdfOutcomeSummaryResponse1
    {
        [MessageBodyMember(Namespace = "http://www.integ.beaconlbs.com/service/message", Order = 0)]
        public GetPdfOutcomeSummaryResponse GetPdfOutcomeSummaryResponse;
    }

    [MessageContract(IsWrapped = false)]
    public partial class GetServicingLabListRequest
    {
        [MessageBodyMember(Namespace = "http://www.integ.beaconlbs.com/service/message", Order = 0)]
        public string[] GetServicingLabListRequest1;
    }

    [MessageContract(IsWrapped = false)]
    public partial class GetServicingLabListResponse1
    {
        [MessageBodyMember(Namespace = "http://www.integ.beaconlbs.com/service/message", Order = 0)]
        public GetServicingLabListResponse GetServicingLabListResponse;
    }

    [MessageContract(IsWrapped = false)]
    public partial class MaintainCaseRequest1
    {
        [MessageBodyMember(Namespace = "http://www.integ.beaconlbs.com/service/message", Order = 0)]
        public MaintainCaseRequest MaintainCaseRequest;
    }

    [MessageContract(IsWrapped = false)]
    public partial class MaintainCaseResponse1
    {
        [MessageBodyMember(Namespace = "http://www.integ.beaconlbs.com/service/message", Order = 0)]
        public MaintainCaseResponse MaintainCaseResponse;
    }

    /// <remarks/>
    [XmlType(Namespace = "http://www.integ.beaconlbs.com/service/message")]
    public partial class GetPDSTestsResponse { }

    /// <remarks/>
    [XmlType(Namespace = "http://www.integ.beaconlbs.com/service/message")]
    public partial class GetCaseDetailsRequest { }

    /// <remarks/>
    [XmlType(Namespace = "http://www.integ.beaconlbs.com/service/message")]
    public partial class GetCaseDetailsResponse { }

    /// <remarks/>
    [XmlType(Namespace = "http://www.integ.beaconlbs.com/service/message")]
    public partial class MemberEligibilityRequest { }

    /// <remarks/>
    [XmlType(Namespace = "http://www.integ.beaconlbs.com/service/message")]
    public partial class MemberEligibilityResponse { }

    /// <remarks/>
    [XmlType(Namespace = "http://www.integ.beaconlbs.com/service/message")]
    public partial class EchoRequest { }

    /// <remarks/>
    [XmlType(Namespace = "http://www.integ.beaconlbs.com/service/message")]
    public partial class EchoResponse { }

    /// <remarks/>
    [XmlType(Namespace = "http://www.integ.beaconlbs.com/service/message")]
    public partial class GetTestOutcomesRequest { }

    /// <remarks/>
    [XmlType(Namespace = "http://www.integ.beaconlbs.com/service/message")]
    public partial class GetTestOutcomesResponse { }

    /// <remarks/>
    [XmlType(Namespace = "http://www.integ.beaconlbs.com/service/message")]
    public partial class GetPdfAndTestOutcomesRequest { }

    /// <remarks/>
    [XmlType(Namespace = "http://www.integ.beaconlbs.com/service/message")]
    public partial class GetPdfAndTestOutcomesResponse { }

    /// <remarks/>
    [XmlType(Namespace = "http://www.integ.beaconlbs.com/service/message")]
    public partial class GetPdfOutcomeSummaryRequest { }

    /// <remarks/>
    [XmlType(Namespace = "http://www.integ.beaconlbs.com/service/message")]
    public partial class GetPdfOutcomeSummaryResponse { }

    /// <remarks/>
    [XmlType(Namespace = "http://www.integ.beaconlbs.com/service/message")]
    public partial class GetServicingLabListResponse { }

    /// <remarks/>
    [XmlType(Namespace = "http://www.integ.beaconlbs.com/service/message")]
    public partial class MaintainCaseRequest { }

    /// <remarks/>
    [XmlType(Namespace = "http://www.integ.beaconlbs.com/service/message")]
    public partial class MaintainCaseResponse { }
}
