namespace cyviRix.Prm.BusinessObject.Interfaces
{
    /// <summary>A row of a List table: a named entry that can be made inactive.</summary>
    public interface IListGeneric
    {
        string Name { get; }
        bool Inactive { get; }
    }
}
