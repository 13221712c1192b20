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
                configuration.Cat1Xsl = rule.Cat1_Xsl;
            }
            return configuration;
        }
    }
}
