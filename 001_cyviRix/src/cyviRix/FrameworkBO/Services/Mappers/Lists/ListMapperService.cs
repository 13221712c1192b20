using System;
using System.Linq;
using AppService.Core.Models.Lists;
using AppService.Frameworks.Core.Mappers;
using cyviRix.Prm.BusinessObject;
using System.Collections.Generic;
using System.Xml;

namespace cyviRix.FrameworkBO.Services.Mappers.Lists
{
    /// <inheritdoc cref="Interfaces.Mappers.Lists.IListMapperService" />
    public class ListMapperService : Interfaces.Mappers.Lists.IListMapperService
    {
        private readonly IAutoTypeMapper<RelChargeTicketDiagnosis, ChargeTicketDiagnosisGroupDto.ChargeTicketDiagnosis>
            _chargeTicketDiagnosisMapper;
        private readonly IAutoTypeMapper<ListDiagnosisCategory, ChargeTicketDiagnosisGroupDto>
            _chargeTicketDiagnosisGroupMapper;
        private readonly IAutoTypeMapper<ListFilter, ExternalPatientFilterDto>
            _externalPatientFilterMapper;


        /// <summary>
        /// Initializes a new instance of the <see cref="ListMapperService"/> class.
        /// </summary>
        /// <param name="chargeTicketDiagnosisGroupMapper">The charge ticket diagnosis group mapper.</param>
        /// <param name="chargeTicketDiagnosisMapper">The charge ticket diagnosis mapper.</param>
        /// <param name="externalPatientFilterMapper">External patient filter mapper</param>
        public ListMapperService(IAutoTypeMapper<ListDiagnosisCategory, ChargeTicketDiagnosisGroupDto> chargeTicketDiagnosisGroupMapper,
            IAutoTypeMapper<RelChargeTicketDiagnosis, ChargeTicketDiagnosisGroupDto.ChargeTicketDiagnosis> chargeTicketDiagnosisMapper,
            IAutoTypeMapper<ListFilter, ExternalPatientFilterDto> externalPatientFilterMapper)
        {
            _chargeTicketDiagnosisGroupMapper = chargeTicketDiagnosisGroupMapper;
            _chargeTicketDiagnosisMapper = chargeTicketDiagnosisMapper;
            _externalPatientFilterMapper = externalPatientFilterMapper;
        }

        /// <summary>
        /// Maps to charge ticket diagnosis.
        /// </summary>
        /// <param name="diagnosis">The diagnosis.</param>
        /// <returns>List&lt;ChargeTicketDiagnosis&gt;.</returns>
        public List<ChargeTicketDiagnosisGroupDto.ChargeTicketDiagnosis> MapToChargeTicketDiagnosis(
            RelChargeTicketCategoryDiagnosis diagnosis)
        {
            // OfType skips nulls and entries of any other type in the relation collection, so they
            // never reach the mapper.
            return diagnosis.RelChargeTicketDiagnosisRelChargeTicketCategoryDiagnosis
                .OfType<RelChargeTicketDiagnosis>().Select(e =>
                {
                    var item = _chargeTicketDiagnosisMapper.Map(e);
                    // Every mapped entry is stamped with the parent's ChargeTicketDiagnosisUid,
                    // overwriting whatever the mapper produced.
                    item.ChargeTicketDiagnosisId = diagnosis.ChargeTicketDiagnosisUid;
                    return item;
                }).ToList();
        }

        /// <summary>
        /// Maps to charge ticket diagnosis group dto.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="displayOrder">The display order.</param>
        /// <param name="diagnoses">The diagnoses.</param>
        /// <returns>ChargeTicketDiagnosisGroupDto.</returns>
        public ChargeTicketDiagnosisGroupDto MapToChargeTicketDiagnosisGroupDto(
            ListDiagnosisCategory category,
            short displayOrder,
            IEnumerable<RelChargeTicketCategoryDiagnosis> diagnoses)
        {
            // Entries from all category diagnoses are flattened first, then sorted by their own
            // DisplayOrder. OrderBy is stable, so ties keep input order. For example, orders 2 and
            // 1 from the first diagnosis and 1 from the second come out as 1, 1, 2.
            var ticketDiagnoses = diagnoses.SelectMany(MapToChargeTicketDiagnosis)
                .OrderBy(e => e.DisplayOrder)
                .ToList();

            var item = _chargeTicketDiagnosisGroupMapper.Map(category);
            // The group's DisplayOrder is supplied by the caller and overrides the value mapped
            // from the category.
            item.DisplayOrder = displayOrder;
            item.Diagnoses = ticketDiagnoses;
            return item;
        }

        /// <summary>
        /// Maps to external patient filter dto.
        /// </summary>
        /// <param name="listFilter">The list filter.</param>
        /// <returns>
        /// A <see cref="ExternalPatientFilterDto"/> instance.
        /// </returns>
        public ExternalPatientFilterDto MapToExternalPatientFilterDto(ListFilter listFilter)
        {
            var dto = _externalPatientFilterMapper.Map(listFilter);
            // Setting XmlResolver to null stops external entities and DTDs from being resolved
            // while the stored criteria is parsed.
            var xml = new XmlDocument { XmlResolver = null };
            // Criteria is stored as a fragment that may hold several sibling elements. Wrapping it
            // in a single root makes it loadable. Malformed criteria throws XmlException. A null
            // or empty Criteria loads as an empty root, and both lookups then return null.
            xml.LoadXml($"<root>{listFilter.Criteria}</root>");

            dto.ExternalTypeId = GetExternalTypeIdFromExternalPatientFilterControlXml(xml);
            dto.ServiceSite = GetServiceSiteFromExternalPatientFilterControlXml(xml);

            return dto;
        }

        /// <summary>
        /// Reads the xml for external patient filter control and gets the External Type Guid. Returns null if not found.
        /// </summary>
        /// <param name="xml">The xml.</param>
        /// <returns>A Guid? value.</returns>
        private static Guid? GetExternalTypeIdFromExternalPatientFilterControlXml(XmlDocument xml)
        {
            // Takes the first matching Control anywhere in the document. A missing element, a
            // missing attribute, whitespace or an unparsable value all give null, so a bad value
            // never throws here.
            var valueFromXmlNode = (xml.SelectSingleNode("//Control[@Name=\"findTextControlExtType\"]") as XmlElement)?.GetAttribute("Guid");

            if (string.IsNullOrWhiteSpace(valueFromXmlNode))
                return null;

            if (Guid.TryParse(valueFromXmlNode, out var externalTypeId))
            {
                return externalTypeId;
            }

            return null;
        }

        /// <summary>
        /// Reads the xml for external patient filter control and gets the Service Site control value.
        /// </summary>
        /// <param name="xml">The xml.</param>
        /// <returns>A ServiceSiteDto instance if successfull, null otherwise.</returns>
        private static ExternalPatientFilterDto.ServiceSiteDto GetServiceSiteFromExternalPatientFilterControlXml(
            XmlDocument xml)
        {
            var xmlNode = xml.SelectSingleNode("//Control[@Name=\"findTextControlSite\"]");
            if (!(xmlNode is XmlElement element))
                return null;

            var id = element.GetAttribute("Guid");
            var name = element.GetAttribute("Value");

            // A missing Guid attribute reads as an empty string. A site with no ID is treated as
            // absent, even when a Value name is present.
            if (string.IsNullOrEmpty(id))
                return null;

            // Unlike the external type lookup, a non-empty Guid attribute that is not a valid GUID
            // throws FormatException here instead of yielding null.
            var siteGuid = Guid.Parse(id);

            return new ExternalPatientFilterDto.ServiceSiteDto
            {
                Id = siteGuid,
                Name = name
            };
        }
    }
}
