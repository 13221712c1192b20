namespace Surescripts.Net2Net
{
    using System;
    using System.Xml.Serialization;

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.surescripts.com/messaging")]
    public partial class AddressType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.surescripts.com/messaging")]
    public partial class AllergyTypeDrugProductCoded
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.surescripts.com/messaging")]
    public partial class AllergyTypeReactionCoded
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.surescripts.com/messaging")]
    public partial class AllergyTypeSeverityCoded
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.surescripts.com/messaging")]
    public partial class DiagnosisTypeGeneral
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.surescripts.com/messaging")]
    public partial class Error
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.surescripts.com/messaging")]
    public partial class GetMessage
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.surescripts.com/messaging")]
    public partial class MandatoryNameType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.surescripts.com/messaging")]
    public partial class NewRx
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.surescripts.com/messaging")]
    public partial class OptionalNameType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.surescripts.com/messaging")]
    public partial class PasswordChange
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.surescripts.com/messaging")]
    public partial class RefillRequest
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.surescripts.com/messaging")]
    public partial class RefillResponse
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.surescripts.com/messaging")]
    public partial class Resupply
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.surescripts.com/messaging")]
    public partial class RxChangeRequest
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.surescripts.com/messaging")]
    public partial class RxChangeResponse
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.surescripts.com/messaging")]
    public partial class RxFill
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.surescripts.com/messaging")]
    public partial class RxHistoryRequest
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.surescripts.com/messaging")]
    public partial class RxHistoryResponse
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.surescripts.com/messaging")]
    public partial class SIGTypeCodeSystem
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.surescripts.com/messaging")]
    public partial class Status
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.surescripts.com/messaging")]
    public partial class Verify
    {
    }
}
