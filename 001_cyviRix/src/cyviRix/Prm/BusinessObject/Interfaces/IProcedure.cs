namespace cyviRix.Prm.BusinessObject.Interfaces
{
    /// <summary>A procedure code, whatever row it comes from.</summary>
    public interface IProcedure
    {
        string Code { get; }
    }
}
