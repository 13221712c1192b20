using System.Xml;

namespace cyviRix.Framework.Xml
{
    /// <summary>
    /// An XmlDocument shared by several readers (the cached current user settings): creating and importing
    /// nodes, and loading, run under the lock its owner loads and changes it with (LoadingLock), so a
    /// holder that takes the document from the cache can adopt that same lock.
    /// </summary>
    public class PartialThreadSafeXmlDocument : XmlDocument
    {
        public PartialThreadSafeXmlDocument(object loadingLock)
        {
            LoadingLock = loadingLock ?? new object();
        }

        /// <summary>The lock the document is built and changed under.</summary>
        public object LoadingLock { get; }

        public override XmlElement CreateElement(string prefix, string localName, string namespaceURI)
        {
            lock (LoadingLock)
            {
                return base.CreateElement(prefix, localName, namespaceURI);
            }
        }

        public override XmlNode ImportNode(XmlNode node, bool deep)
        {
            lock (LoadingLock)
            {
                return base.ImportNode(node, deep);
            }
        }

        public override void LoadXml(string xml)
        {
            lock (LoadingLock)
            {
                base.LoadXml(xml);
            }
        }
    }
}
