namespace cyviRix.Prm.BusinessObject.Interfaces
{
    /// <summary>A form layout joined to a note type or procedure, with its caption and data tag.</summary>
    public interface IRelFormLayout
    {
        ListFormLayout FormLayout { get; }
        string Caption { get; }
        string DataTag { get; }
    }
}
