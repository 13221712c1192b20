using System.Collections.Generic;
using System.Xml.Serialization;

namespace cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.DTO
{
    /// <summary>
    /// The "CloverleafDiscovery.DomainSetting" product parameter (XML): the client resource
    /// parameter formats, picked by courier use and by a regular expression on the server's name.
    /// </summary>
    [XmlRoot("CloverleafDiscoveryDomainSettings")]
    public class CloverleafDiscoveryDomainSettingsDto
    {
        [XmlElement("Setting")]
        public List<CloverleafDiscoveryDomainSettingDto> Settings { get; set; } = new List<CloverleafDiscoveryDomainSettingDto>();
    }

    public class CloverleafDiscoveryDomainSettingDto
    {
        public bool IsCourierSetting { get; set; }
        public string FQDNRegularExpression { get; set; }
        public string CloverleafDiscoveryParameterFormat { get; set; }
    }
}
