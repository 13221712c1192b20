/*
 * Entity for a PE description. It holds its key, an overall DisplayOrder and three more levels:
 * the parent system, the symptom and the system. Each level has a bilateral flag paired with its
 * own display order.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class CppPEDescription : EntityObject
    {
        public Guid CppPEDescriptionUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// This is the description's own order; the three level orders below it are stored
        /// separately, and nothing here derives one from another.
        /// </summary>
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public bool IsPEParentSystemBilateral { get { return GetValue<bool>(); } set { SetValue(value); } }
        public int PEParentSystemDisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public bool IsPESymptomBilateral { get { return GetValue<bool>(); } set { SetValue(value); } }
        public int PESymptomDisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public bool IsPESystemBilateral { get { return GetValue<bool>(); } set { SetValue(value); } }
        public int PESystemDisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
    }
}
