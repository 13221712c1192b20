/*
 * Nested lists of form components, two levels deep; neither level is initialized.
 */
using System.Collections.Generic;

namespace AppService.Core.Models.SSRS
{
    public class SerializableDynamicColumnListDto
    {
        public List<List<FormBuilderComponentDto>> SerializableDynamicColumnList { get; set; }
    }
}
