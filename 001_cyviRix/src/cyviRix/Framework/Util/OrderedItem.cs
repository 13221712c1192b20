namespace cyviRix.Framework.Util
{
    /// <summary>
    /// An item with the position it takes in an ordered list (the diagnoses a reimbursement rule
    /// links to a procedure, in their display order).
    /// </summary>
    public class OrderedItem<T>
    {
        public int Order { get; set; }
        public T Item { get; set; }
    }
}
