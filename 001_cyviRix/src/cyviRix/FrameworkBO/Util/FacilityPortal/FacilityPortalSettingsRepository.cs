/*
 * Reads the facility portal's clinical summary formatting-template list out of one XML product
 * parameter and turns it into a configuration DTO. GetFacilityPortalConfigurationsDto only wraps
 * GetFormattingTemplate, which gives null when the parameter row or its XML is missing.
 */
using System;
using System.Linq;
using AppService.Core.Models.FacilityPortal;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Util.FacilityPortal
{
    public class FacilityPortalSettingsRepository
    {
        private readonly ObjectContext _objectContext;

        public FacilityPortalSettingsRepository(ObjectContext objectContext)
        {
            _objectContext = objectContext;
        }

        public FacilityPortalConfigurationsDto GetFacilityPortalConfigurationsDto()
        {
            return new FacilityPortalConfigurationsDto()
            {
                ClinicalSummaryTemplates = GetFormattingTemplate()
            };
        }

        /// <summary>
        /// The returned sequence is deferred. The XML is parsed once here, but the LINQ pipeline
        /// only runs when the caller enumerates it.
        /// </summary>
        public System.Collections.Generic.IEnumerable<FacilityPortalConfigurationsDto.FormattingTemplateDto> GetFormattingTemplate()
        {
            ListProductParameter listProductParameter =
                new ListProductParameterFactory(_objectContext).FindObject(SystemGuid.ProductParameter_FacilityPortal_ClinicalSummaryFormattingModels);

            if (listProductParameter?.XMLValue == null)
            {
                return null;
            }

            // The Where filter writes guidId and the Select below it reads it. This works because
            // LINQ streams one Entry at a time through Where and then Select.
            var guidId = Guid.Empty;
            var xdoc = System.Xml.Linq.XDocument.Parse(listProductParameter.XMLValue);
            var descendants = xdoc.Descendants("Entry");
            // Each Entry uses its first FormattingTemplateUid and Name descendants. Entries whose
            // uid is missing, is not a GUID, or is Guid.Empty are dropped. A missing Name gives a
            // DTO with a null Name.
            var entries = descendants
                .Select(entry => new
                {
                    entry,
                    guidElement = entry.Descendants("FormattingTemplateUid").FirstOrDefault()
                })
                .Select(a => new
                {
                    a,
                    nameElement = a.entry.Descendants("Name").FirstOrDefault()
                })
                .Where(a => Guid.TryParse(a.a.guidElement?.Value, out guidId) && guidId != Guid.Empty)
                .Select(a => new FacilityPortalConfigurationsDto.FormattingTemplateDto()
                {
                    FormattingTemplateUid = guidId,
                    Name = a.nameElement?.Value
                });

            return entries;
        }
    }
}
