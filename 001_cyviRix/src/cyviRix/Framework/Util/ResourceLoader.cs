using System;
using System.IO;
using System.Linq;
using System.Xml;

namespace cyviRix.Framework.Util
{
    /// <summary>
    /// Reads resources embedded in the assembly of a given type.
    /// </summary>
    public static class ResourceLoader
    {
        /// <summary>The resource with that full name, or else the one whose name ends with it; null when there is none.</summary>
        public static Stream GetEmbeddedResource(Type type, string resourceName)
        {
            var assembly = type.Assembly;
            string name = assembly.GetManifestResourceNames().FirstOrDefault(n => n == resourceName)
                ?? assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith("." + resourceName, StringComparison.OrdinalIgnoreCase));
            return name == null ? null : assembly.GetManifestResourceStream(name);
        }

        public static XmlDocument GetEmbeddedXmlDocument(Type type, string resourceName)
        {
            using (Stream stream = GetEmbeddedResource(type, resourceName))
            {
                if (stream == null)
                {
                    throw new FileNotFoundException("Embedded resource not found: " + resourceName);
                }
                var document = new XmlDocument { XmlResolver = null };
                document.Load(stream);
                return document;
            }
        }
    }
}
