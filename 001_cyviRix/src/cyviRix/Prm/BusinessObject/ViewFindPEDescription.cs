/*
 * Holds one row of a description lookup in which every named level comes with its own display
 * order. Values live in the EntityObject store and are read and written through GetValue/SetValue.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindPEDescription : EntityObject
    {
        /// <summary>
        /// Each Name column has an int DisplayOrder partner. The partners are the item itself, its
        /// parent system, its system and its symptom. A caller that sorts on these orders gets a
        /// layout that does not depend on the text of the names. The order columns are plain int,
        /// so a missing order cannot read as null.
        /// </summary>
        public int EffectiveDisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public string EffectiveName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string EffectiveNormalFlag { get { return GetValue<string>(); } set { SetValue(value); } }
        public int EffectiveParentSystemDisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public string EffectiveParentSystemName { get { return GetValue<string>(); } set { SetValue(value); } }
        public int EffectiveSymptomDisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public string EffectiveSymptomName { get { return GetValue<string>(); } set { SetValue(value); } }
        public int EffectiveSystemDisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public string EffectiveSystemName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string EffectiveTemplateName { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}
