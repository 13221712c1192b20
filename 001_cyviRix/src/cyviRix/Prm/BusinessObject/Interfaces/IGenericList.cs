namespace cyviRix.Prm.BusinessObject.Interfaces
{
    /// <summary>A row of a generic list edited through the find control.</summary>
    public interface IGenericList
    {
        string ExternalID { get; set; }
        string Name { get; set; }
        string Notes { get; set; }
        bool Inactive { get; set; }
        int UserDefined { get; set; }
    }
}
