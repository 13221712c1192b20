using cyviRix.Framework.Xml;

namespace cyviRix.FrameworkBO.InteliChart.Models
{
    /// <summary>
    /// The portal message as it is kept in a message survey's MessageXml.
    /// </summary>
    public static class IcPatientPortalMessageDtoHelper
    {
        public static string ToXml(IcPatientPortalMessageDto patientPortalMessageDto)
        {
            return XmlSerializerWithMinifier<IcPatientPortalMessageDto>.ToXml(patientPortalMessageDto, true);
        }

        public static IcPatientPortalMessageDto FromXml(string xml)
        {
            return xml.FromXmlString<IcPatientPortalMessageDto>();
        }
    }
}
