namespace Surescripts.Net2Net {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace="urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum ParticipationPhysicalPerformer {
        
        /// <remarks/>
        PRF,
        
        /// <remarks/>
        DIST,
        
        /// <remarks/>
        PPRF,
        
        /// <remarks/>
        SPRF,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace="urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum ParticipationTargetSubject {
        
        /// <remarks/>
        SBJ,
        
        /// <remarks/>
        SPC,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace="urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum ParticipationTargetLocation {
        
        /// <remarks/>
        LOC,
        
        /// <remarks/>
        DST,
        
        /// <remarks/>
        ELOC,
        
        /// <remarks/>
        ORG,
        
        /// <remarks/>
        RML,
        
        /// <remarks/>
        VIA,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace="urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum ActClinicalDocument {
        
        /// <remarks/>
        DOCCLIN,
        
        /// <remarks/>
        CDALVLONE,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace="urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum ActRelationshipHasComponent {
        
        /// <remarks/>
        COMP,
        
        /// <remarks/>
        ARR,
        
        /// <remarks/>
        CTRLV,
        
        /// <remarks/>
        DEP,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace="urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum ActRelationshipFulfills {
        
        /// <remarks/>
        FLFS,
        
        /// <remarks/>
        OCCR,
        
        /// <remarks/>
        OREF,
        
        /// <remarks/>
        SCH,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace="urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum ActClassSupply {
        
        /// <remarks/>
        SPLY,
        
        /// <remarks/>
        DIET,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace="urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum RoleClassManufacturedProduct {
        
        /// <remarks/>
        MANU,
        
        /// <remarks/>
        THER,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace="urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum EntityDeterminerDetermined {
        
        /// <remarks/>
        KIND,
        
        /// <remarks/>
        QUANTIFIED_KIND,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace="urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum EntityClassDevice {
        
        /// <remarks/>
        DEV,
        
        /// <remarks/>
        CER,
        
        /// <remarks/>
        MODDV,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace="urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum CompressionAlgorithm {
        
        /// <remarks/>
        DF,
        
        /// <remarks/>
        GZ,
        
        /// <remarks/>
        Z,
        
        /// <remarks/>
        ZL,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace="urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum IntegrityCheckAlgorithm {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("SHA-1")]
        SHA1,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("SHA-256")]
        SHA256,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace="urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum BinaryDataEncoding {
        
        /// <remarks/>
        B64,
        
        /// <remarks/>
        TXT,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace="urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum ProbabilityDistributionType {
        
        /// <remarks/>
        B,
        
        /// <remarks/>
        E,
        
        /// <remarks/>
        F,
        
        /// <remarks/>
        G,
        
        /// <remarks/>
        LN,
        
        /// <remarks/>
        N,
        
        /// <remarks/>
        T,
        
        /// <remarks/>
        U,
        
        /// <remarks/>
        X2,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace="urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum SetOperator {
        
        /// <remarks/>
        A,
        
        /// <remarks/>
        E,
        
        /// <remarks/>
        H,
        
        /// <remarks/>
        I,
        
        /// <remarks/>
        P,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(AnonymousType=true, Namespace="urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum StrucDocColgroupAlign {
        
        /// <remarks/>
        left,
        
        /// <remarks/>
        center,
        
        /// <remarks/>
        right,
        
        /// <remarks/>
        justify,
        
        /// <remarks/>
        @char,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(AnonymousType=true, Namespace="urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum StrucDocColgroupValign {
        
        /// <remarks/>
        top,
        
        /// <remarks/>
        middle,
        
        /// <remarks/>
        bottom,
        
        /// <remarks/>
        baseline,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(AnonymousType=true, Namespace="urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum StrucDocColAlign {
        
        /// <remarks/>
        left,
        
        /// <remarks/>
        center,
        
        /// <remarks/>
        right,
        
        /// <remarks/>
        justify,
        
        /// <remarks/>
        @char,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(AnonymousType=true, Namespace="urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum StrucDocColValign {
        
        /// <remarks/>
        top,
        
        /// <remarks/>
        middle,
        
        /// <remarks/>
        bottom,
        
        /// <remarks/>
        baseline,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(TypeName="IntegrityCheckAlgorithm", Namespace="urn:hl7-org:sdtc")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum IntegrityCheckAlgorithm1 {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("SHA-1")]
        SHA1,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("SHA-256")]
        SHA256,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(TypeName="CompressionAlgorithm", Namespace="urn:hl7-org:sdtc")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum CompressionAlgorithm1 {
        
        /// <remarks/>
        DF,
        
        /// <remarks/>
        GZ,
        
        /// <remarks/>
        Z,
        
        /// <remarks/>
        ZL,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(TypeName="SetOperator", Namespace="urn:hl7-org:sdtc")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum SetOperator1 {
        
        /// <remarks/>
        A,
        
        /// <remarks/>
        E,
        
        /// <remarks/>
        H,
        
        /// <remarks/>
        I,
        
        /// <remarks/>
        P,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(TypeName="ProbabilityDistributionType", Namespace="urn:hl7-org:sdtc")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum ProbabilityDistributionType1 {
        
        /// <remarks/>
        B,
        
        /// <remarks/>
        E,
        
        /// <remarks/>
        F,
        
        /// <remarks/>
        G,
        
        /// <remarks/>
        LN,
        
        /// <remarks/>
        N,
        
        /// <remarks/>
        T,
        
        /// <remarks/>
        U,
        
        /// <remarks/>
        X2,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(TypeName="BinaryDataEncoding", Namespace="urn:hl7-org:sdtc")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum BinaryDataEncoding1 {
        
        /// <remarks/>
        B64,
        
        /// <remarks/>
        TXT,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(AnonymousType=true, Namespace="http://www.surescripts.com/messaging")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum DrugCodedTypeDEASchedule {
        
        /// <remarks/>
        C38046,
        
        /// <remarks/>
        C48672,
        
        /// <remarks/>
        C48675,
        
        /// <remarks/>
        C48676,
        
        /// <remarks/>
        C48677,
        
        /// <remarks/>
        C48679,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace="http://www.surescripts.com/messaging", IncludeInSchema=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum ItemChoiceType {
        
        /// <remarks/>
        Date,
        
        /// <remarks/>
        DateTime,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace="http://www.surescripts.com/messaging", IncludeInSchema=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum ItemChoiceType1 {
        
        /// <remarks/>
        Filled,
        
        /// <remarks/>
        NotFilled,
        
        /// <remarks/>
        PartialFill,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace="http://www.surescripts.com/messaging", IncludeInSchema=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum ItemChoiceType2 {
        
        /// <remarks/>
        NewPassword,
        
        /// <remarks/>
        OldPassword,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace="http://www.surescripts.com/messaging", IncludeInSchema=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum ItemsChoiceType {
        
        /// <remarks/>
        BINLocationNumber,
        
        /// <remarks/>
        Commercial,
        
        /// <remarks/>
        DEANumber,
        
        /// <remarks/>
        DentistLicenseNumber,
        
        /// <remarks/>
        FacilityID,
        
        /// <remarks/>
        FileID,
        
        /// <remarks/>
        HIN,
        
        /// <remarks/>
        IndividualPolicyNumber,
        
        /// <remarks/>
        MedicaidNumber,
        
        /// <remarks/>
        MedicalRecordIdentificationNumberEHR,
        
        /// <remarks/>
        MedicareNumber,
        
        /// <remarks/>
        MutuallyDefined,
        
        /// <remarks/>
        NAICCode,
        
        /// <remarks/>
        NCPDPID,
        
        /// <remarks/>
        NPI,
        
        /// <remarks/>
        PPONumber,
        
        /// <remarks/>
        PatientAccountNumber,
        
        /// <remarks/>
        PayerID,
        
        /// <remarks/>
        PriorAuthorization,
        
        /// <remarks/>
        ProcessorIdentificationNumber,
        
        /// <remarks/>
        PromotionNumber,
        
        /// <remarks/>
        SecondaryCoverage,
        
        /// <remarks/>
        SocialSecurity,
        
        /// <remarks/>
        StateLicenseNumber,
        
        /// <remarks/>
        UPIN,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace="http://www.surescripts.com/messaging", IncludeInSchema=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum ItemsChoiceType1 {
        
        /// <remarks/>
        BINLocationNumber,
        
        /// <remarks/>
        Commercial,
        
        /// <remarks/>
        DEANumber,
        
        /// <remarks/>
        DentistLicenseNumber,
        
        /// <remarks/>
        FacilityID,
        
        /// <remarks/>
        FileID,
        
        /// <remarks/>
        HIN,
        
        /// <remarks/>
        IndividualPolicyNumber,
        
        /// <remarks/>
        MedicaidNumber,
        
        /// <remarks/>
        MedicalRecordIdentificationNumberEHR,
        
        /// <remarks/>
        MedicareNumber,
        
        /// <remarks/>
        MutuallyDefined,
        
        /// <remarks/>
        NAICCode,
        
        /// <remarks/>
        NCPDPID,
        
        /// <remarks/>
        NPI,
        
        /// <remarks/>
        PPONumber,
        
        /// <remarks/>
        PatientAccountNumber,
        
        /// <remarks/>
        PayerID,
        
        /// <remarks/>
        PriorAuthorization,
        
        /// <remarks/>
        ProcessorIdentificationNumber,
        
        /// <remarks/>
        PromotionNumber,
        
        /// <remarks/>
        SecondaryCoverage,
        
        /// <remarks/>
        SocialSecurity,
        
        /// <remarks/>
        StateLicenseNumber,
        
        /// <remarks/>
        UPIN,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace="http://www.surescripts.com/messaging", IncludeInSchema=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum ItemsChoiceType2 {
        
        /// <remarks/>
        FMTVersion,
        
        /// <remarks/>
        SNOMEDVersion,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace="http://www.surescripts.com/messaging", IncludeInSchema=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum ItemsChoiceType3 {
        
        /// <remarks/>
        BINLocationNumber,
        
        /// <remarks/>
        Commercial,
        
        /// <remarks/>
        DEANumber,
        
        /// <remarks/>
        DentistLicenseNumber,
        
        /// <remarks/>
        FacilityID,
        
        /// <remarks/>
        FileID,
        
        /// <remarks/>
        HIN,
        
        /// <remarks/>
        IndividualPolicyNumber,
        
        /// <remarks/>
        MedicaidNumber,
        
        /// <remarks/>
        MedicalRecordIdentificationNumberEHR,
        
        /// <remarks/>
        MedicareNumber,
        
        /// <remarks/>
        MutuallyDefined,
        
        /// <remarks/>
        NAICCode,
        
        /// <remarks/>
        NCPDPID,
        
        /// <remarks/>
        NPI,
        
        /// <remarks/>
        PPONumber,
        
        /// <remarks/>
        PatientAccountNumber,
        
        /// <remarks/>
        PayerID,
        
        /// <remarks/>
        PriorAuthorization,
        
        /// <remarks/>
        ProcessorIdentificationNumber,
        
        /// <remarks/>
        PromotionNumber,
        
        /// <remarks/>
        SecondaryCoverage,
        
        /// <remarks/>
        SocialSecurity,
        
        /// <remarks/>
        StateLicenseNumber,
        
        /// <remarks/>
        UPIN,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace="http://www.surescripts.com/messaging", IncludeInSchema=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum ItemsChoiceType4 {
        
        /// <remarks/>
        BINLocationNumber,
        
        /// <remarks/>
        Commercial,
        
        /// <remarks/>
        DEANumber,
        
        /// <remarks/>
        DentistLicenseNumber,
        
        /// <remarks/>
        FacilityID,
        
        /// <remarks/>
        FileID,
        
        /// <remarks/>
        HIN,
        
        /// <remarks/>
        IndividualPolicyNumber,
        
        /// <remarks/>
        MedicaidNumber,
        
        /// <remarks/>
        MedicalRecordIdentificationNumberEHR,
        
        /// <remarks/>
        MedicareNumber,
        
        /// <remarks/>
        MutuallyDefined,
        
        /// <remarks/>
        NAICCode,
        
        /// <remarks/>
        NCPDPID,
        
        /// <remarks/>
        NPI,
        
        /// <remarks/>
        PPONumber,
        
        /// <remarks/>
        PatientAccountNumber,
        
        /// <remarks/>
        PayerID,
        
        /// <remarks/>
        PriorAuthorization,
        
        /// <remarks/>
        ProcessorIdentificationNumber,
        
        /// <remarks/>
        PromotionNumber,
        
        /// <remarks/>
        SecondaryCoverage,
        
        /// <remarks/>
        SocialSecurity,
        
        /// <remarks/>
        StateLicenseNumber,
        
        /// <remarks/>
        UPIN,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace="http://www.surescripts.com/messaging", IncludeInSchema=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum ItemsChoiceType5 {
        
        /// <remarks/>
        EffectiveDate,
        
        /// <remarks/>
        ExpirationDate,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace="http://www.surescripts.com/messaging", IncludeInSchema=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum ItemsChoiceType6 {
        
        /// <remarks/>
        EffectiveDate,
        
        /// <remarks/>
        ExpirationDate,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace="urn:hl7-org:v3", IncludeInSchema=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum ItemsChoiceType7 {
        
        /// <remarks/>
        center,
        
        /// <remarks/>
        high,
        
        /// <remarks/>
        low,
        
        /// <remarks/>
        width,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace="urn:hl7-org:v3", IncludeInSchema=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum ItemsChoiceType8 {
        
        /// <remarks/>
        center,
        
        /// <remarks/>
        high,
        
        /// <remarks/>
        low,
        
        /// <remarks/>
        width,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace="urn:hl7-org:v3", IncludeInSchema=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum ItemsChoiceType9 {
        
        /// <remarks/>
        center,
        
        /// <remarks/>
        high,
        
        /// <remarks/>
        low,
        
        /// <remarks/>
        width,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace="urn:hl7-org:v3", IncludeInSchema=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum ItemsChoiceType10 {
        
        /// <remarks/>
        center,
        
        /// <remarks/>
        high,
        
        /// <remarks/>
        low,
        
        /// <remarks/>
        width,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace="urn:hl7-org:v3", IncludeInSchema=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum ItemsChoiceType11 {
        
        /// <remarks/>
        center,
        
        /// <remarks/>
        high,
        
        /// <remarks/>
        low,
        
        /// <remarks/>
        width,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace="urn:hl7-org:v3", IncludeInSchema=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum ItemsChoiceType12 {
        
        /// <remarks/>
        center,
        
        /// <remarks/>
        high,
        
        /// <remarks/>
        low,
        
        /// <remarks/>
        width,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace="urn:hl7-org:v3", IncludeInSchema=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum ItemsChoiceType13 {
        
        /// <remarks/>
        center,
        
        /// <remarks/>
        high,
        
        /// <remarks/>
        low,
        
        /// <remarks/>
        width,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace="urn:hl7-org:sdtc", IncludeInSchema=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum ItemsChoiceType14 {
        
        /// <remarks/>
        center,
        
        /// <remarks/>
        high,
        
        /// <remarks/>
        low,
        
        /// <remarks/>
        width,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace="urn:hl7-org:sdtc", IncludeInSchema=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum ItemsChoiceType15 {
        
        /// <remarks/>
        center,
        
        /// <remarks/>
        high,
        
        /// <remarks/>
        low,
        
        /// <remarks/>
        width,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace="urn:hl7-org:sdtc", IncludeInSchema=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum ItemsChoiceType16 {
        
        /// <remarks/>
        center,
        
        /// <remarks/>
        high,
        
        /// <remarks/>
        low,
        
        /// <remarks/>
        width,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace="urn:hl7-org:sdtc", IncludeInSchema=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum ItemsChoiceType17 {
        
        /// <remarks/>
        center,
        
        /// <remarks/>
        high,
        
        /// <remarks/>
        low,
        
        /// <remarks/>
        width,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace="urn:hl7-org:sdtc", IncludeInSchema=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum ItemsChoiceType18 {
        
        /// <remarks/>
        center,
        
        /// <remarks/>
        high,
        
        /// <remarks/>
        low,
        
        /// <remarks/>
        width,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace="urn:hl7-org:sdtc", IncludeInSchema=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum ItemsChoiceType19 {
        
        /// <remarks/>
        center,
        
        /// <remarks/>
        high,
        
        /// <remarks/>
        low,
        
        /// <remarks/>
        width,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace="urn:hl7-org:sdtc", IncludeInSchema=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum ItemsChoiceType20 {
        
        /// <remarks/>
        center,
        
        /// <remarks/>
        high,
        
        /// <remarks/>
        low,
        
        /// <remarks/>
        width,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace="urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum RoleClassServiceDeliveryLocation {
        
        /// <remarks/>
        SDLOC,
        
        /// <remarks/>
        DSDLOC,
        
        /// <remarks/>
        ISDLOC,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace="urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum EntityClassPlace {
        
        /// <remarks/>
        PLC,
        
        /// <remarks/>
        CITY,
        
        /// <remarks/>
        COUNTRY,
        
        /// <remarks/>
        COUNTY,
        
        /// <remarks/>
        PROVINCE,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace="urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    public enum RoleClassSpecimen {
        
        /// <remarks/>
        SPEC,
        
        /// <remarks/>
        ALQT,
        
        /// <remarks/>
        ISLT,
    }
}
