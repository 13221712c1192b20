using Neo.Core;

namespace Neo.Framework
{
    /// <summary>A column value kept as XML text; importers set it from the text.</summary>
    public class XmlProperty : IXmlProperty
    {
        public string Xml { get; private set; }

        public void Set(string xml)
        {
            Xml = xml;
        }

        public override string ToString()
        {
            return Xml;
        }
    }
}
