/*
 * Holds configuration text for a rule measure as plain strings: a Cat1 chart field mapping, a Cat1
 * Xsl string, a Cat3 configuration string and a custom matching qualifier.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListRuleMeasure : EntityObject
    {
        public Guid ListRuleMeasureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Cat1_CompleteChartFieldMapping { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Stored as raw text that nothing here parses or checks, so malformed content only shows
        /// up in whatever reads it.
        /// </summary>
        public string Cat1_Xsl { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Cat3_Configuration { get { return GetValue<string>(); } set { SetValue(value); } }
        public string CustomMatchingQualifier { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListRuleMeasureFactory : ObjectFactory<ListRuleMeasure>
    {
        public ListRuleMeasureFactory(ObjectContext context) : base(context) { }
    }
}
