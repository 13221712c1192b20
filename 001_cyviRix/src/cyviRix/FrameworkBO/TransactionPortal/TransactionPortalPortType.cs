namespace cyviRix.FrameworkBO.TransactionPortal
{
	using System;
	using System.ServiceModel;
	using System.Xml.Serialization;
	using System.Threading.Tasks;
	
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	[System.ServiceModel.ServiceContractAttribute(Namespace="https://TransactionPortal/TransactionPortalService", ConfigurationName="TransactionPortal.TransactionPortalPortType")]
	public interface TransactionPortalPortType
	{
		
		[System.ServiceModel.OperationContractAttribute(Action="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/archiveRe" +
			"sponseRequest", ReplyAction="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/archiveRe" +
			"sponseResponse")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		[return: System.ServiceModel.MessageParameterAttribute(Name="return")]
		TransactionResponse archiveResponse(ArchiveResponseRequest archiveResponseReq);
		
		[System.ServiceModel.OperationContractAttribute(Action="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/archiveRe" +
			"sponseRequest", ReplyAction="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/archiveRe" +
			"sponseResponse")]
		[return: System.ServiceModel.MessageParameterAttribute(Name="return")]
		System.Threading.Tasks.Task<TransactionResponse> archiveResponseAsync(ArchiveResponseRequest archiveResponseReq);
		
		[System.ServiceModel.OperationContractAttribute(Action="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/sendFileR" +
			"cmRequest", ReplyAction="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/sendFileR" +
			"cmResponse")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		[return: System.ServiceModel.MessageParameterAttribute(Name="return")]
		TransactionResponse sendFileRcm(FileUpload inputFile);
		
		[System.ServiceModel.OperationContractAttribute(Action="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/sendFileR" +
			"cmRequest", ReplyAction="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/sendFileR" +
			"cmResponse")]
		[return: System.ServiceModel.MessageParameterAttribute(Name="return")]
		System.Threading.Tasks.Task<TransactionResponse> sendFileRcmAsync(FileUpload inputFile);
		
		[System.ServiceModel.OperationContractAttribute(Action="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/requestRes" +
			"ponsesRequest", ReplyAction="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/requestRes" +
			"ponsesResponse")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		[return: System.ServiceModel.MessageParameterAttribute(Name="return")]
		RequestResponsesResponse requestResponses(ResponseRequest responseReq);
		
		[System.ServiceModel.OperationContractAttribute(Action="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/requestRes" +
			"ponsesRequest", ReplyAction="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/requestRes" +
			"ponsesResponse")]
		[return: System.ServiceModel.MessageParameterAttribute(Name="return")]
		System.Threading.Tasks.Task<RequestResponsesResponse> requestResponsesAsync(ResponseRequest responseReq);
		
		[System.ServiceModel.OperationContractAttribute(Action="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/releaseClaim" +
			"Request", ReplyAction="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/releaseClaim" +
			"Response")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		[return: System.ServiceModel.MessageParameterAttribute(Name="return")]
		TransactionResponse releaseClaim(ReleaseClaimRequest releaseClaimReq);
		
		[System.ServiceModel.OperationContractAttribute(Action="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/releaseClaim" +
			"Request", ReplyAction="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/releaseClaim" +
			"Response")]
		[return: System.ServiceModel.MessageParameterAttribute(Name="return")]
		System.Threading.Tasks.Task<TransactionResponse> releaseClaimAsync(ReleaseClaimRequest releaseClaimReq);
		
		[System.ServiceModel.OperationContractAttribute(Action="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/validateClai" +
			"mRequest", ReplyAction="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/validateClai" +
			"mResponse")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		[return: System.ServiceModel.MessageParameterAttribute(Name="return")]
		ValidateClaimResponse validateClaim(ValidateClaimRequest validateClaimReq);
		
		[System.ServiceModel.OperationContractAttribute(Action="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/validateClai" +
			"mRequest", ReplyAction="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/validateClai" +
			"mResponse")]
		[return: System.ServiceModel.MessageParameterAttribute(Name="return")]
		System.Threading.Tasks.Task<ValidateClaimResponse> validateClaimAsync(ValidateClaimRequest validateClaimReq);
		
		[System.ServiceModel.OperationContractAttribute(Action="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/archiveFile" +
			"Request", ReplyAction="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/archiveFile" +
			"Response")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		[return: System.ServiceModel.MessageParameterAttribute(Name="return")]
		TransactionResponse archiveFile(FileRequest fileReq);
		
		[System.ServiceModel.OperationContractAttribute(Action="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/archiveFile" +
			"Request", ReplyAction="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/archiveFile" +
			"Response")]
		[return: System.ServiceModel.MessageParameterAttribute(Name="return")]
		System.Threading.Tasks.Task<TransactionResponse> archiveFileAsync(FileRequest fileReq);
		
		[System.ServiceModel.OperationContractAttribute(Action="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/sendFileR" +
			"equest", ReplyAction="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/sendFileR" +
			"esponse")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		[return: System.ServiceModel.MessageParameterAttribute(Name="return")]
		TransactionResponse sendFile(FileUpload inputFile);
		
		[System.ServiceModel.OperationContractAttribute(Action="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/sendFileR" +
			"equest", ReplyAction="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/sendFileR" +
			"esponse")]
		[return: System.ServiceModel.MessageParameterAttribute(Name="return")]
		System.Threading.Tasks.Task<TransactionResponse> sendFileAsync(FileUpload inputFile);
		
		[System.ServiceModel.OperationContractAttribute(Action="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/sendEligReq" +
			"uestRequest", ReplyAction="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/sendEligReq" +
			"uestResponse")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		[return: System.ServiceModel.MessageParameterAttribute(Name="return")]
		TransactionResponse sendEligRequest(EligibilityRequest req);
		
		[System.ServiceModel.OperationContractAttribute(Action="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/sendEligReq" +
			"uestRequest", ReplyAction="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/sendEligReq" +
			"uestResponse")]
		[return: System.ServiceModel.MessageParameterAttribute(Name="return")]
		System.Threading.Tasks.Task<TransactionResponse> sendEligRequestAsync(EligibilityRequest req);
		
		[System.ServiceModel.OperationContractAttribute(Action="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/sendComplian" +
			"ceRequest", ReplyAction="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/sendComplian" +
			"ceResponse")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		[return: System.ServiceModel.MessageParameterAttribute(Name="return")]
		ComplianceResponse sendCompliance(ComplianceRequest req);
		
		[System.ServiceModel.OperationContractAttribute(Action="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/sendComplian" +
			"ceRequest", ReplyAction="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/sendComplian" +
			"ceResponse")]
		[return: System.ServiceModel.MessageParameterAttribute(Name="return")]
		System.Threading.Tasks.Task<ComplianceResponse> sendComplianceAsync(ComplianceRequest req);
		
		[System.ServiceModel.OperationContractAttribute(Action="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/sendComplian" +
			"ceRequest", ReplyAction="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/sendComplian" +
			"ceResponseEMEDIX")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		sendEMEDIXComplianceResponse sendEMEDIXCompliance(sendEMEDIXComplianceRequest request);
		
		[System.ServiceModel.OperationContractAttribute(Action="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/sendComplian" +
			"ceRequest", ReplyAction="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/sendComplian" +
			"ceResponseEMEDIX")]
		System.Threading.Tasks.Task<sendEMEDIXComplianceResponse> sendEMEDIXComplianceAsync(sendEMEDIXComplianceRequest request);
		
		[System.ServiceModel.OperationContractAttribute(Action="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/requestFil" +
			"eRequest", ReplyAction="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/requestFil" +
			"eResponse")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		[return: System.ServiceModel.MessageParameterAttribute(Name="return")]
		FileResponse requestFile(FileRequest fileReq);
		
		[System.ServiceModel.OperationContractAttribute(Action="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/requestFil" +
			"eRequest", ReplyAction="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/requestFil" +
			"eResponse")]
		[return: System.ServiceModel.MessageParameterAttribute(Name="return")]
		System.Threading.Tasks.Task<FileResponse> requestFileAsync(FileRequest fileReq);
		
		[System.ServiceModel.OperationContractAttribute(Action="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/requestFil" +
			"eStatementRequest", ReplyAction="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/requestFil" +
			"eStatementResponse")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		[return: System.ServiceModel.MessageParameterAttribute(Name="return")]
		FileStatementResponse requestFileStatement(FileStatementRequest fileReq);
		
		[System.ServiceModel.OperationContractAttribute(Action="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/requestFil" +
			"eStatementRequest", ReplyAction="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/requestFil" +
			"eStatementResponse")]
		[return: System.ServiceModel.MessageParameterAttribute(Name="return")]
		System.Threading.Tasks.Task<FileStatementResponse> requestFileStatementAsync(FileStatementRequest fileReq);
		
		[System.ServiceModel.OperationContractAttribute(Action="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/sendFileS" +
			"tatementRequest", ReplyAction="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/sendFileS" +
			"tatementResponse")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		[return: System.ServiceModel.MessageParameterAttribute(Name="return")]
		TransactionResponse sendFileStatement(FileUploadStatement inputFile);
		
		[System.ServiceModel.OperationContractAttribute(Action="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/sendFileS" +
			"tatementRequest", ReplyAction="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/sendFileS" +
			"tatementResponse")]
		[return: System.ServiceModel.MessageParameterAttribute(Name="return")]
		System.Threading.Tasks.Task<TransactionResponse> sendFileStatementAsync(FileUploadStatement inputFile);
		
		[System.ServiceModel.OperationContractAttribute(Action="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/getEligRepo" +
			"rtANSIRequest", ReplyAction="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/getEligRepo" +
			"rtANSIResponse")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		[return: System.ServiceModel.MessageParameterAttribute(Name="return")]
		TransactionResponseReport getEligReportANSI(ANSIEligibilityRequest req);
		
		[System.ServiceModel.OperationContractAttribute(Action="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/getEligRepo" +
			"rtANSIRequest", ReplyAction="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/getEligRepo" +
			"rtANSIResponse")]
		[return: System.ServiceModel.MessageParameterAttribute(Name="return")]
		System.Threading.Tasks.Task<TransactionResponseReport> getEligReportANSIAsync(ANSIEligibilityRequest req);
		
		[System.ServiceModel.OperationContractAttribute(Action="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/requestDir" +
			"ectoryListStatementsRequest", ReplyAction="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/requestDir" +
			"ectoryListStatementsResponse")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		[return: System.ServiceModel.MessageParameterAttribute(Name="return")]
		DirectoryListResponses requestDirectoryListStatements(DirectoryListStatementRequest dirListReq);
		
		[System.ServiceModel.OperationContractAttribute(Action="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/requestDir" +
			"ectoryListStatementsRequest", ReplyAction="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/requestDir" +
			"ectoryListStatementsResponse")]
		[return: System.ServiceModel.MessageParameterAttribute(Name="return")]
		System.Threading.Tasks.Task<DirectoryListResponses> requestDirectoryListStatementsAsync(DirectoryListStatementRequest dirListReq);
		
		[System.ServiceModel.OperationContractAttribute(Action="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/requestDir" +
			"ectoryListRequest", ReplyAction="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/requestDir" +
			"ectoryListResponse")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		[return: System.ServiceModel.MessageParameterAttribute(Name="return")]
		DirectoryListResponses requestDirectoryList(DirectoryListRequest dirListReq);
		
		[System.ServiceModel.OperationContractAttribute(Action="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/requestDir" +
			"ectoryListRequest", ReplyAction="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/requestDir" +
			"ectoryListResponse")]
		[return: System.ServiceModel.MessageParameterAttribute(Name="return")]
		System.Threading.Tasks.Task<DirectoryListResponses> requestDirectoryListAsync(DirectoryListRequest dirListReq);
		
		[System.ServiceModel.OperationContractAttribute(Action="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/customFileT" +
			"ransferListRequest", ReplyAction="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/customFileT" +
			"ransferListResponse")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		[return: System.ServiceModel.MessageParameterAttribute(Name="return")]
		CustomFileTransferListResponses requestCustomFileTransferList(CustomFileTransferListRequest customFileTransferListReq);
		
		[System.ServiceModel.OperationContractAttribute(Action="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/customFileT" +
			"ransferListRequest", ReplyAction="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/customFileT" +
			"ransferListResponse")]
		[return: System.ServiceModel.MessageParameterAttribute(Name="return")]
		System.Threading.Tasks.Task<CustomFileTransferListResponses> requestCustomFileTransferListAsync(CustomFileTransferListRequest customFileTransferListReq);
		
		[System.ServiceModel.OperationContractAttribute(Action="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/sendEligReq" +
			"uestANSIRequest", ReplyAction="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/sendEligReq" +
			"uestANSIResponse")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		[return: System.ServiceModel.MessageParameterAttribute(Name="return")]
		TransactionResponse sendEligRequestANSI(ANSIEligibilityRequest req);
		
		[System.ServiceModel.OperationContractAttribute(Action="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/sendEligReq" +
			"uestANSIRequest", ReplyAction="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/sendEligReq" +
			"uestANSIResponse")]
		[return: System.ServiceModel.MessageParameterAttribute(Name="return")]
		System.Threading.Tasks.Task<TransactionResponse> sendEligRequestANSIAsync(ANSIEligibilityRequest req);
		
		[System.ServiceModel.OperationContractAttribute(Action="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/sendClaimS" +
			"tatusRequestANSIRequest", ReplyAction="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/sendClaimS" +
			"tatusRequestANSIResponse")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		[return: System.ServiceModel.MessageParameterAttribute(Name="return")]
		TransactionResponse sendClaimStatusRequestANSI(ANSIEligibilityRequest req);
		
		[System.ServiceModel.OperationContractAttribute(Action="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/sendClaimS" +
			"tatusRequestANSIRequest", ReplyAction="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/sendClaimS" +
			"tatusRequestANSIResponse")]
		[return: System.ServiceModel.MessageParameterAttribute(Name="return")]
		System.Threading.Tasks.Task<TransactionResponse> sendClaimStatusRequestANSIAsync(ANSIEligibilityRequest req);
		
		[System.ServiceModel.OperationContractAttribute(Action="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/getCsiRepo" +
			"rtANSIRequest", ReplyAction="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/getCsiRepo" +
			"rtANSIResponse")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		[return: System.ServiceModel.MessageParameterAttribute(Name="return")]
		TransactionResponseReport getCsiReportANSI(ANSIEligibilityRequest req);
		
		[System.ServiceModel.OperationContractAttribute(Action="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/getCsiRepo" +
			"rtANSIRequest", ReplyAction="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/getCsiRepo" +
			"rtANSIResponse")]
		[return: System.ServiceModel.MessageParameterAttribute(Name="return")]
		System.Threading.Tasks.Task<TransactionResponseReport> getCsiReportANSIAsync(ANSIEligibilityRequest req);
		
		[System.ServiceModel.OperationContractAttribute(Action="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/refreshReq" +
			"uest", ReplyAction="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/refreshRes" +
			"ponse")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		[return: System.ServiceModel.MessageParameterAttribute(Name="return")]
		RefreshResponse refresh(RefreshRequest req);
		
		[System.ServiceModel.OperationContractAttribute(Action="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/refreshReq" +
			"uest", ReplyAction="https://TransactionPortal/TransactionPortalService/TransactionPortalPortType/refreshRes" +
			"ponse")]
		[return: System.ServiceModel.MessageParameterAttribute(Name="return")]
		System.Threading.Tasks.Task<RefreshResponse> refreshAsync(RefreshRequest req);
	}
}
