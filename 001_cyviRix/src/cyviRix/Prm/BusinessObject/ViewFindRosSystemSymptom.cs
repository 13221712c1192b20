/*
 * Holds one row of a review-of-systems lookup. Each row gives a system name, a symptom name, the
 * display order for each, and a deny flag.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindRosSystemSymptom : EntityObject
    {
        /// <summary>
        /// EffectiveDenyFlag is a plain bool, so a row with no stored value cannot read as null.
        /// </summary>
        public bool EffectiveDenyFlag { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string EffectiveRosSymptomName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string EffectiveRosSystemName { get { return GetValue<string>(); } set { SetValue(value); } }
        public int EffectiveSymptomDisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public int EffectiveSystemDisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
    }
}
