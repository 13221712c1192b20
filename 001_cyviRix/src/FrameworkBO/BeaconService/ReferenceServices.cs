namespace FrameworkBO.BeaconService {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18060")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.integ.beaconlbs.com/service/message")]
    public enum ErrorCode {
        
        /// <remarks/>
        CASE_NOT_FOUND,
        
        /// <remarks/>
        PHYSICIAN_NOT_FOUND,
        
        /// <remarks/>
        SYSTEM_ERROR,
        
        /// <remarks/>
        MEMBER_NOT_FOUND,
        
        /// <remarks/>
        CASE_NOT_FINALIZED,
        
        /// <remarks/>
        PAYOR_NOT_FOUND,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18060")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.integ.beaconlbs.com/service/dto")]
    public enum ComplianceRequestStatus {
        
        /// <remarks/>
        ALL,
        
        /// <remarks/>
        PRELIM,
        
        /// <remarks/>
        FINALIZED,
        
        /// <remarks/>
        AMENDING,
        
        /// <remarks/>
        AMENDED,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18060")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.integ.beaconlbs.com/service/dto")]
    public enum OutcomeStatus {
        
        /// <remarks/>
        UnknownPrivilegeOutcomeStatus,
        
        /// <remarks/>
        Approved,
        
        /// <remarks/>
        Pending,
        
        /// <remarks/>
        CriteriaNotMet,
        
        /// <remarks/>
        Incomplete,
        
        /// <remarks/>
        RuleDisabled,
        
        /// <remarks/>
        SystemError,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18060")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.integ.beaconlbs.com/service/dto")]
    public enum PrivOutcomeType {
        
        /// <remarks/>
        UnknownPrivilegeOutcomeType,
        
        /// <remarks/>
        Physician,
        
        /// <remarks/>
        TestToIcd9,
        
        /// <remarks/>
        TestToTest,
        
        /// <remarks/>
        TestToCpt,
        
        /// <remarks/>
        PerformingLabPrivilege,
        
        /// <remarks/>
        Pds,
        
        /// <remarks/>
        PdsAlternativeTest,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18060")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.integ.beaconlbs.com/service/dto")]
    public enum PrivOutcomeSubType {
        
        /// <remarks/>
        UnknownPrivilegeOutcomeSubType,
        
        /// <remarks/>
        Clia,
        
        /// <remarks/>
        Cap,
        
        /// <remarks/>
        MedicalSpecialty,
        
        /// <remarks/>
        SecondRead,
        
        /// <remarks/>
        eOrder_Result,
        
        /// <remarks/>
        PPO,
    }
}
