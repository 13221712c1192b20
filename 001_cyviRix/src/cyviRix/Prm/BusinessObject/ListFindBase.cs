using Neo.Core;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// The enums a lookup table (ListFindTable) and a find-control behavior (ListFindControlBehavior) share: a
    /// dynamic behavior is built from its lookup table by copying these columns over.
    /// </summary>
    public abstract class ListFindBase : EntityObject
    {
        public enum AllowDeletes { AllowDelete = 0, AllowDestroy = 1, Mergeable = 2, NoDeleting = 3 }
        public enum Prepopulates { All = 0, MFU = 1, MFUAlpha = 2, MFUAlphaList = 3, MFUList = 4, MFU_Alpha = 5, MRU = 6, MRUList = 7, Mfu = 8, MfuAlphaSplit = 9, Mru = 10, NONE = 11, None = 12, SelectAll = 13, PrepopulateOnChange = 14 }
    }
}
