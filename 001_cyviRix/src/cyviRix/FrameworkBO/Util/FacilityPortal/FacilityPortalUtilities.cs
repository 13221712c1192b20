/*
 * Reads the clinical summary template list for the facility portal from an XML product parameter
 * and returns it as DTOs. GetFacilityPortalConfigurationsDto wraps the result of
 * GetFormattingTemplate in a configuration DTO. The ObjectContext given to the constructor is used
 * for the parameter lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Util.FacilityPortal
{
    public class FacilityPortalUtilities
    {
        public FacilityPortalUtilities(ObjectContext objectContext)
        {
            _objectContext = objectContext;
        }

        public FacilityPortalConfigurationsDto GetFacilityPortalConfigurationsDto()
        {
            return new FacilityPortalConfigurationsDto()
            {
                ClinicalSummaryTemplates = GetFormattingTemplate(),
            };
        }

        /// <summary>
        /// Returns null when the parameter or its XML is missing. XDocument.Parse runs immediately,
        /// so malformed XML throws here. Selecting the entries is deferred until the result is
        /// enumerated, and runs again on each enumeration.
        /// </summary>
        public IEnumerable<FacilityPortalConfigurationsDto.FormattingTemplateDto> GetFormattingTemplate()
        {
            var configParam = new ListProductParameterFactory(_objectContext)
                .FindObject(SystemGuid.ProductParameter_FacilityPortal_ClinicalSummaryFormattingModels);

            if (configParam == null || configParam.XMLValue == null)
            {
                return null;
            }

            // The Where step writes id and the next Select reads it. This relies on LINQ streaming
            // each entry through both steps before the next one; inserting a buffering step such
            // as ToList between them would give every DTO the same id.
            Guid id = Guid.Empty;
            var formattingTemplates = XDocument
                .Parse(configParam.XMLValue)
                .Descendants("Entry")
                .Select(entry => new { entry, guidElement = entry.Descendants("FormattingTemplateUid").FirstOrDefault() })
                .Select(b => new { b, nameElement = b.entry.Descendants("Name").FirstOrDefault() })
                .Where(b => Guid.TryParse(b.b.guidElement?.Value, out id) && id != Guid.Empty)
                .Select(b => new FacilityPortalConfigurationsDto.FormattingTemplateDto
                {
                    FormattingTemplateUid = id, Name = b.nameElement?.Value
                });

            return formattingTemplates;
        }

        /// <summary>
        /// Return shape for portal configuration; ClinicalSummaryTemplates is null when no
        /// parameter is configured.
        /// </summary>
        public class FacilityPortalConfigurationsDto
        {
            public IEnumerable<FormattingTemplateDto> ClinicalSummaryTemplates { get; set; }

            public class FormattingTemplateDto
            {
                public Guid FormattingTemplateUid { get; set; }
                public string Name { get; set; }
            }
        }

        private readonly ObjectContext _objectContext;
    }
}
