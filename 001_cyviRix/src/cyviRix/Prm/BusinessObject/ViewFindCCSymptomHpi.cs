/*
 * Entity object for an HPI-linked symptom with effective names and three effective display orders:
 * one for the entry, one for its HPI category and one for its symptom.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindCCSymptomHpi : EntityObject
    {
        /// <summary>
        /// The display orders are plain ints, so sorting by them never meets null.
        /// </summary>
        public int EffectiveDisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public int EffectiveHpiCategoryDisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public string EffectiveHpiCategoryName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string EffectiveName { get { return GetValue<string>(); } set { SetValue(value); } }
        public int EffectiveSymptomDisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public string EffectiveSymptomName { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}
