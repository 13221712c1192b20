namespace FrameworkBO.AlphaIIService {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="https://services.alphaii.net/", ConfigurationName="AlphaIIService.ScrubMethodSoap")]
    public interface ScrubMethodSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="https://services.alphaii.net/Scrub", ReplyAction="*")]
        FrameworkBO.AlphaIIService.ScrubResponse Scrub(FrameworkBO.AlphaIIService.ScrubRequest request);
    }
}
