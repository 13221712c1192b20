namespace cyviRix.Framework.Interfaces
{
    /// <summary>
    /// The container an object context resolves its services from.
    /// </summary>
    public interface ICompositionRoot
    {
    }
}
