using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class VisitComplexityBase : EntityObject
    {
        public DateTime? CounselingTime { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public int DocumentMdmSelect { get { return GetValue<int>(); } set { SetValue(value); } }
        public int? DocumentMdmSelectNull { get { return GetValue<int?>("DocumentMdmSelect"); } set { SetValue(value, "DocumentMdmSelect"); } }
        public int LevelOfCare { get { return GetValue<int>(); } set { SetValue(value); } }
        public bool TransitionOfCare { get { return GetValue<bool>(); } set { SetValue(value); } }
        public BasedOnTypeIDs BasedOnTypeID { get { return GetRelatedObject<BasedOnTypeIDs>("BasedOnTypeIDUid"); } set { SetRelatedObject("BasedOnTypeIDUid", value); } }
    }
}
