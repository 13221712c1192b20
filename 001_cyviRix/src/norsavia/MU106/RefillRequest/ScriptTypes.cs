namespace norsavia.MU106.RefillRequest
{
    using System;
    using System.Xml.Serialization;

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.ncpdp.org/schema/SCRIPT")]
    public partial class AddressType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.ncpdp.org/schema/SCRIPT")]
    public partial class AllergyTypeAdverseEvent
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.ncpdp.org/schema/SCRIPT")]
    public partial class AllergyTypeDrugProductCoded
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.ncpdp.org/schema/SCRIPT")]
    public partial class AllergyTypeReactionCoded
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.ncpdp.org/schema/SCRIPT")]
    public partial class AllergyTypeSeverityCoded
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.ncpdp.org/schema/SCRIPT")]
    public partial class CoAgentType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.ncpdp.org/schema/SCRIPT")]
    public partial class CommunicationType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.ncpdp.org/schema/SCRIPT")]
    public partial class DiagnosisType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.ncpdp.org/schema/SCRIPT")]
    public partial class DiagnosisTypeGeneralProblemNameCoded
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.ncpdp.org/schema/SCRIPT")]
    public partial class DiagnosisTypeGeneralProblemType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.ncpdp.org/schema/SCRIPT")]
    public partial class MandatoryAddressType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.ncpdp.org/schema/SCRIPT")]
    public partial class MandatoryPatientNameType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.ncpdp.org/schema/SCRIPT")]
    public partial class NameType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.ncpdp.org/schema/SCRIPT")]
    public partial class OptionalNameType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.ncpdp.org/schema/SCRIPT")]
    public partial class PrescriberTypeRefillRequest
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.ncpdp.org/schema/SCRIPT")]
    public partial class PrimaryDiagnosisType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.ncpdp.org/schema/SCRIPT")]
    public partial class PriorAuthorizationType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.ncpdp.org/schema/SCRIPT")]
    public partial class QualifiedMailAddressType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.ncpdp.org/schema/SCRIPT")]
    public partial class QuantityType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.ncpdp.org/schema/SCRIPT")]
    public partial class RefillRequestDispensedMedicationTypeRefills
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.ncpdp.org/schema/SCRIPT")]
    public partial class RefillRequestPrescribedMedicationTypeRefills
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.ncpdp.org/schema/SCRIPT")]
    public partial class SIGTypeCodeSystem
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.ncpdp.org/schema/SCRIPT")]
    public partial class SIGTypeDuration
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.ncpdp.org/schema/SCRIPT")]
    public partial class SIGTypeFreeText
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.ncpdp.org/schema/SCRIPT")]
    public partial class SIGTypeRepeatingSIG
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.ncpdp.org/schema/SCRIPT")]
    public partial class SIGTypeSiteofAdministration
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.ncpdp.org/schema/SCRIPT")]
    public partial class SIGTypeStop
    {
    }
}
