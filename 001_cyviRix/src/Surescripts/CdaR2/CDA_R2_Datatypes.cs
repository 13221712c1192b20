namespace Surescripts.CdaR2
{
    /// <remarks/>
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Serializable()]
    public enum StrucDocThValign
    {
        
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
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Serializable()]
    public enum StrucDocThAlign
    {
        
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
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Serializable()]
    public enum StrucDocTfootValign
    {
        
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
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Serializable()]
    public enum StrucDocTfootAlign
    {
        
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
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Serializable()]
    public enum StrucDocTheadValign
    {
        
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
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Serializable()]
    public enum StrucDocTheadAlign
    {
        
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
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Serializable()]
    public enum StrucDocTdValign
    {
        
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
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Serializable()]
    public enum StrucDocThScope
    {
        
        /// <remarks/>
        row,
        
        /// <remarks/>
        col,
        
        /// <remarks/>
        rowgroup,
        
        /// <remarks/>
        colgroup,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Serializable()]
    public enum StrucDocTrValign
    {
        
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
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Serializable()]
    public enum StrucDocTrAlign
    {
        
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
    [System.Xml.Serialization.XmlType(Namespace = "urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Serializable()]
    public enum x_ActRelationshipDocument
    {
        
        /// <remarks/>
        RPLC,
        
        /// <remarks/>
        APND,
        
        /// <remarks/>
        XFRM,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace = "urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Serializable()]
    public enum x_DocumentActMood
    {
        
        /// <remarks/>
        INT,
        
        /// <remarks/>
        APT,
        
        /// <remarks/>
        ARQ,
        
        /// <remarks/>
        DEF,
        
        /// <remarks/>
        EVN,
        
        /// <remarks/>
        PRMS,
        
        /// <remarks/>
        PRP,
        
        /// <remarks/>
        RQO,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace = "urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Serializable()]
    public enum x_DocumentSubject
    {
        
        /// <remarks/>
        PAT,
        
        /// <remarks/>
        PRS,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace = "urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Serializable()]
    public enum x_DocumentEncounterMood
    {
        
        /// <remarks/>
        INT,
        
        /// <remarks/>
        APT,
        
        /// <remarks/>
        ARQ,
        
        /// <remarks/>
        EVN,
        
        /// <remarks/>
        PRMS,
        
        /// <remarks/>
        PRP,
        
        /// <remarks/>
        RQO,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace = "urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Serializable()]
    public enum x_EncounterParticipant
    {
        
        /// <remarks/>
        ADM,
        
        /// <remarks/>
        ATND,
        
        /// <remarks/>
        CON,
        
        /// <remarks/>
        DIS,
        
        /// <remarks/>
        REF,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace = "urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Serializable()]
    public enum x_DocumentProcedureMood
    {
        
        /// <remarks/>
        INT,
        
        /// <remarks/>
        APT,
        
        /// <remarks/>
        ARQ,
        
        /// <remarks/>
        DEF,
        
        /// <remarks/>
        EVN,
        
        /// <remarks/>
        PRMS,
        
        /// <remarks/>
        PRP,
        
        /// <remarks/>
        RQO,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace = "urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Serializable()]
    public enum x_DocumentSubstanceMood
    {
        
        /// <remarks/>
        INT,
        
        /// <remarks/>
        EVN,
        
        /// <remarks/>
        PRMS,
        
        /// <remarks/>
        PRP,
        
        /// <remarks/>
        RQO,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace = "urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Serializable()]
    public enum x_InformationRecipient
    {
        
        /// <remarks/>
        PRCP,
        
        /// <remarks/>
        TRC,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace = "urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Serializable()]
    public enum x_InformationRecipientRole
    {
        
        /// <remarks/>
        ASSIGNED,
        
        /// <remarks/>
        HLTHCHRT,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace = "urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Serializable()]
    public enum x_ServiceEventPerformer
    {
        
        /// <remarks/>
        PRF,
        
        /// <remarks/>
        PPRF,
        
        /// <remarks/>
        SPRF,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace = "urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Serializable()]
    public enum x_ActClassDocumentEntryAct
    {
        
        /// <remarks/>
        ACT,
        
        /// <remarks/>
        ACCM,
        
        /// <remarks/>
        CONS,
        
        /// <remarks/>
        CTTEVENT,
        
        /// <remarks/>
        INC,
        
        /// <remarks/>
        INFRM,
        
        /// <remarks/>
        PCPR,
        
        /// <remarks/>
        REG,
        
        /// <remarks/>
        SPCTRT,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace = "urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Serializable()]
    public enum x_ActClassDocumentEntryOrganizer
    {
        
        /// <remarks/>
        BATTERY,
        
        /// <remarks/>
        CLUSTER,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace = "urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Serializable()]
    public enum x_ActMoodDocumentObservation
    {
        
        /// <remarks/>
        INT,
        
        /// <remarks/>
        DEF,
        
        /// <remarks/>
        EVN,
        
        /// <remarks/>
        GOL,
        
        /// <remarks/>
        PRMS,
        
        /// <remarks/>
        PRP,
        
        /// <remarks/>
        RQO,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace = "urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Serializable()]
    public enum x_ActRelationshipEntry
    {
        
        /// <remarks/>
        COMP,
        
        /// <remarks/>
        DRIV,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace = "urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Serializable()]
    public enum x_ActRelationshipEntryRelationship
    {
        
        /// <remarks/>
        XCRPT,
        
        /// <remarks/>
        COMP,
        
        /// <remarks/>
        RSON,
        
        /// <remarks/>
        SPRT,
        
        /// <remarks/>
        CAUS,
        
        /// <remarks/>
        GEVL,
        
        /// <remarks/>
        MFST,
        
        /// <remarks/>
        REFR,
        
        /// <remarks/>
        SAS,
        
        /// <remarks/>
        SUBJ,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlType(Namespace = "urn:hl7-org:v3")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.Serializable()]
    public enum x_ActRelationshipExternalReference
    {
        
        /// <remarks/>
        XCRPT,
        
        /// <remarks/>
        RPLC,
        
        /// <remarks/>
        SPRT,
        
        /// <remarks/>
        ELNK,
        
        /// <remarks/>
        REFR,
        
        /// <remarks/>
        SUBJ,
    }
}
