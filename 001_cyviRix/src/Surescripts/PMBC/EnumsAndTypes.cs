using System;

namespace Surescripts.RFS
{
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://ecl.services.pmbc.com")]
    [Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    public enum AdditionalFreeTextIndicatorTypeCode
    {

        /// <remarks/>
        M,

        /// <remarks/>
        O,

        /// <remarks/>
        NA,
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://ecl.services.pmbc.com")]
    [Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    public enum AddressTypeQualifier
    {

        /// <remarks/>
        P,

        /// <remarks/>
        C,

        /// <remarks/>
        M,

        /// <remarks/>
        D,

        /// <remarks/>
        CF,

        /// <remarks/>
        ZZZ,

        /// <remarks/>
        PY,
        
        /// <remarks/>
        DIRECT,
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://ecl.services.pmbc.com")]
    [Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    public enum AdministrationIndicatorCodes
    {

        /// <remarks/>
        MANUFACTURERSINSTRUCTIONS,
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://ecl.services.pmbc.com")]
    [Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    public enum BooleanCode
    {

        /// <remarks/>
        Y,

        /// <remarks/>
        N,
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://ecl.services.pmbc.com")]
    [Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    public enum ChangeOfPrescriptionStatusCode
    {

        /// <remarks/>
        C,

        /// <remarks/>
        D,
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://ecl.services.pmbc.com")]
    [Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    public enum ClinicalInfoRequestType
    {

        /// <remarks/>
        All,

        /// <remarks/>
        Allergies,

        /// <remarks/>
        Conditions,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Medical History")]
        MedicalHistory,
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://ecl.services.pmbc.com")]
    [Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    public enum ComparisonOperatorCode
    {

        /// <remarks/>
        EQ,

        /// <remarks/>
        GT,

        /// <remarks/>
        LT,

        /// <remarks/>
        GE,

        /// <remarks/>
        LE,

        /// <remarks/>
        NE,
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://ecl.services.pmbc.com")]
    [Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    public enum ComparisonOperatorCodeRestricted
    {

        /// <remarks/>
        GT,

        /// <remarks/>
        LT,

        /// <remarks/>
        GE,

        /// <remarks/>
        LE,
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://ecl.services.pmbc.com")]
    [Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    public enum CompoundCode
    {

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("0")]
        Item0,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("1")]
        Item1,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("2")]
        Item2,
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://ecl.services.pmbc.com")]
    [Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    public enum ConsentCode
    {
        /// <remarks/>
        Y,

        /// <remarks/>
        N,

        /// <remarks/>
        P,

        /// <remarks/>
        X,

        /// <remarks/>
        Z,
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://ecl.services.pmbc.com")]
    [Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    public enum CoverageReferenceCode
    {

        /// <remarks/>
        AgeLimits,

        /// <remarks/>
        DaysSupplyExceeded,

        /// <remarks/>
        DrugExclusion,

        /// <remarks/>
        FullCostNotCovered,

        /// <remarks/>
        GenderLimits,

        /// <remarks/>
        MandatoryGeneric,

        /// <remarks/>
        MedicalNecessity,

        /// <remarks/>
        NotOnFormulary,

        /// <remarks/>
        PharmacyOutOfNetwork,

        /// <remarks/>
        QuantityLimits,

        /// <remarks/>
        QuantityLimitExceeded,

        /// <remarks/>
        QuantityNotValid,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Resource Link")]
        ResourceLink,

        /// <remarks/>
        StepTherapy,

        /// <remarks/>
        TextMessage,
    }
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://ecl.services.pmbc.com")]
    [Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    public enum DUEClinicalSignificanceCode
    {

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("1")]
        Item1,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("2")]
        Item2,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("3")]
        Item3,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("9")]
        Item9,
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://ecl.services.pmbc.com")]
    [Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    public enum DUEProfessionalServiceCode
    {

        /// <remarks/>
        SC,

        /// <remarks/>
        ZZ,

        /// <remarks/>
        R0,

        /// <remarks/>
        TC,

        /// <remarks/>
        MR,

        /// <remarks/>
        FE,

        /// <remarks/>
        CC,

        /// <remarks/>
        PM,

        /// <remarks/>
        PE,

        /// <remarks/>
        M0,

        /// <remarks/>
        TH,

        /// <remarks/>
        PA,

        /// <remarks/>
        RT,

        /// <remarks/>
        AS,

        /// <remarks/>
        DE,

        /// <remarks/>
        P0,

        /// <remarks/>
        MA,

        /// <remarks/>
        SW,

        /// <remarks/>
        MB,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("00")]
        Item00,

        /// <remarks/>
        PT,

        /// <remarks/>
        GP,

        /// <remarks/>
        PH,

        /// <remarks/>
        DP,

        /// <remarks/>
        MP,
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://ecl.services.pmbc.com")]
    [Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    public enum DUEReasonForServiceCode
    {

        /// <remarks/>
        PC,

        /// <remarks/>
        PP,

        /// <remarks/>
        EX,

        /// <remarks/>
        OH,

        /// <remarks/>
        DF,

        /// <remarks/>
        NS,

        /// <remarks/>
        AN,

        /// <remarks/>
        HD,

        /// <remarks/>
        SC,

        /// <remarks/>
        PA,

        /// <remarks/>
        PG,

        /// <remarks/>
        DA,

        /// <remarks/>
        IC,

        /// <remarks/>
        MN,

        /// <remarks/>
        DI,

        /// <remarks/>
        DL,

        /// <remarks/>
        AR,

        /// <remarks/>
        SX,

        /// <remarks/>
        AT,

        /// <remarks/>
        PR,

        /// <remarks/>
        DC,

        /// <remarks/>
        MS,

        /// <remarks/>
        TD,

        /// <remarks/>
        ID,

        /// <remarks/>
        PS,

        /// <remarks/>
        MX,

        /// <remarks/>
        LD,

        /// <remarks/>
        LK,

        /// <remarks/>
        ED,

        /// <remarks/>
        PH,

        /// <remarks/>
        CD,

        /// <remarks/>
        NF,

        /// <remarks/>
        NC,

        /// <remarks/>
        NA,

        /// <remarks/>
        DM,

        /// <remarks/>
        CH,

        /// <remarks/>
        CS,

        /// <remarks/>
        DD,

        /// <remarks/>
        SD,

        /// <remarks/>
        RE,

        /// <remarks/>
        TN,

        /// <remarks/>
        DR,

        /// <remarks/>
        ER,

        /// <remarks/>
        SE,

        /// <remarks/>
        AD,

        /// <remarks/>
        NP,

        /// <remarks/>
        TP,

        /// <remarks/>
        LR,

        /// <remarks/>
        ND,

        /// <remarks/>
        SF,

        /// <remarks/>
        NN,

        /// <remarks/>
        UD,

        /// <remarks/>
        PN,

        /// <remarks/>
        DS,

        /// <remarks/>
        MC,

        /// <remarks/>
        RF,

        /// <remarks/>
        SR,

        /// <remarks/>
        NR,
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://ecl.services.pmbc.com")]
    [Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    public enum DUEResultOfServiceCode
    {
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("4A")]
        Item4A,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("3C")]
        Item3C,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("1C")]
        Item1C,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("3E")]
        Item3E,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("3M")]
        Item3M,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("1E")]
        Item1E,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("2A")]
        Item2A,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("1B")]
        Item1B,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("3A")]
        Item3A,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("3D")]
        Item3D,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("1H")]
        Item1H,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("3B")]
        Item3B,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("3J")]
        Item3J,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("1F")]
        Item1F,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("1K")]
        Item1K,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("3H")]
        Item3H,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("1D")]
        Item1D,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("2B")]
        Item2B,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("3G")]
        Item3G,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("3N")]
        Item3N,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("1A")]
        Item1A,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("00")]
        Item00,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("3F")]
        Item3F,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("3K")]
        Item3K,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("1J")]
        Item1J,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("1G")]
        Item1G,
    }
}
