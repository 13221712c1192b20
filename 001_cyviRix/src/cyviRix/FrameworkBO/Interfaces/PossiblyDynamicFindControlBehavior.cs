using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Interfaces
{
    /// <summary>
    /// The find control behavior for an id: the stored one, or else one built from the list find table
    /// (then IsDynamic is true); Find is null when neither exists.
    /// </summary>
    public class PossiblyDynamicFindControlBehavior
    {
        public ListFindControlBehavior Find { get; set; }
        public bool IsDynamic { get; set; }
    }
}
