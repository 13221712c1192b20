/*
 * Finds a MIME type either from a file name's extension, through System.Web's MimeMapping, or from
 * the leading bytes of content matched against a fixed list of signatures.
 */
using System.Linq;
using System.Web;

namespace cyviRix.Framework.Util
{
    /// <summary>
    /// The MIME type of a file, from its name or its first bytes.
    /// </summary>
    public static class MimeTypeMapping
    {
        public static string GetMimeTypeFromFileName(string fileName)
        {
            // A null name is passed on as empty, and MimeMapping gives application/octet-stream
            // for an unknown extension.
            return MimeMapping.GetMimeMapping(fileName ?? string.Empty);
        }

        public static string GetMimeTypeFromBuffer(byte[] buffer)
        {
            // Signatures are tried top to bottom and the first match wins. A null, empty or
            // unmatched buffer gives application/octet-stream.
            if (StartsWith(buffer, 0x25, 0x50, 0x44, 0x46)) return "application/pdf";
            if (StartsWith(buffer, 0x89, 0x50, 0x4E, 0x47)) return "image/png";
            if (StartsWith(buffer, 0xFF, 0xD8, 0xFF)) return "image/jpeg";
            if (StartsWith(buffer, 0x47, 0x49, 0x46, 0x38)) return "image/gif";
            if (StartsWith(buffer, 0x49, 0x49, 0x2A, 0x00) || StartsWith(buffer, 0x4D, 0x4D, 0x00, 0x2A)) return "image/tiff";
            if (StartsWith(buffer, 0x42, 0x4D)) return "image/bmp";
            if (StartsWith(buffer, 0x7B, 0x5C, 0x72, 0x74, 0x66)) return "application/rtf";
            if (StartsWith(buffer, 0x50, 0x4B, 0x03, 0x04)) return "application/zip";
            return "application/octet-stream";
        }

        private static bool StartsWith(byte[] buffer, params byte[] signature)
        {
            // A buffer shorter than the signature never matches, which also keeps buffer[i] in
            // range.
            return buffer != null && buffer.Length >= signature.Length && signature.Select((b, i) => buffer[i] == b).All(x => x);
        }
    }
}
