namespace Neo.Core
{
    /// <summary>A column value kept as XML text.</summary>
    public interface IXmlProperty
    {
        string Xml { get; }
        void Set(string xml);
    }
}
