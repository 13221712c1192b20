/*
 * Wraps the sequence of external material sources returned as settings.
 */
using System.Collections.Generic;

namespace AppService.Core.Models.ExternalMaterial
{
    public class ExternalMaterialSettingsDto
    {
        public IEnumerable<ExternalMaterialSourceDto> ExternalMaterialSource { get; set; }
    }
}
