namespace Surescripts.PMBC
{
    using System;
    using System.Xml.Serialization;

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://transport.services.pmbc.com")]
    public class PasswordType
    {
    }
}
