using System;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace FrameworkBO.Util.Cat1Config
{
    /// <summary>
    /// Reads a document type's configuration from the ListRuleMeasure row whose key is the document type id.
    /// An unknown id gives an empty configuration, so callers see missing mappings and style sheets as empty text.
    /// </summary>
    public class Cat1DocumentConfigurationLookup
    {
        public Cat1DocumentConfiguration Lookup(ObjectContext objectContext, Guid documentTypeUid)
        {
            var configuration = new Cat1DocumentConfiguration();
            ListRuleMeasure rule = new ListRuleMeasureFactory(objectContext).FindObject(documentTypeUid);
            if (rule != null)
            {
                configuration.Cat1CompleteChartFieldMapping = rule.Cat1_CompleteChartFieldMapping;
                // The style sheet column is read by name: the entity declares it once its map has it.
                configuration.Cat1Xsl = rule.EntityMap.HasColumn("Cat1_Xsl") ? rule.GetPropertyPath("Cat1_Xsl") as string : null;
            }
            return configuration;
        }
    }
}
