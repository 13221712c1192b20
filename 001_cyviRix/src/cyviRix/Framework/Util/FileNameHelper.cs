/*
 * Builds file names from a name, an optional timestamp and an extension, and cleans out characters
 * a file name cannot hold. CreateFileName and CreateFileNameWithNewExtension both go through
 * AppendExtensionIfMissing. Their result then goes through ReplaceInvalidCharactersInFileName:
 * always for CreateFileName, and only on request for CreateFileNameWithNewExtension. The class
 * keeps no state.
 */
using System;
using System.IO;
using System.Linq;

namespace cyviRix.Framework.Util
{
    /// <summary>
    /// Builds safe file names from names and extensions.
    /// </summary>
    public static class FileNameHelper
    {
        /// <summary>name.extension with the characters a file name can't hold replaced; appendTimestamp adds the time.</summary>
        public static string CreateFileName(string name, string extension, bool appendTimestamp)
        {
            // The stamp is local time, written year down to milliseconds as 17 digits, so two
            // names made in the same millisecond come out the same.
            string baseName = appendTimestamp ? name + "_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") : name;
            return ReplaceInvalidCharactersInFileName(AppendExtensionIfMissing(baseName, extension));
        }

        /// <summary>prefix + a new Guid + .extension.</summary>
        public static string CreateFileNameWithGuid(string extension, string prefix)
        {
            // The Guid's "N" form is 32 hex digits without hyphens, and the prefix is used as
            // given.
            return AppendExtensionIfMissing(prefix + Guid.NewGuid().ToString("N"), extension);
        }

        public static string CreateFileNameWithNewExtension(string fileName, string newExtension, bool replaceInvalidCharacters)
        {
            // Path.GetFileNameWithoutExtension also drops any folder, so dir\report.txt with
            // newExtension pdf gives report.pdf, and a null fileName gives just .pdf.
            string result = AppendExtensionIfMissing(Path.GetFileNameWithoutExtension(fileName ?? string.Empty), newExtension);
            return replaceInvalidCharacters ? ReplaceInvalidCharactersInFileName(result) : result;
        }

        public static string AppendExtensionIfMissing(string fileName, string extension)
        {
            if (string.IsNullOrEmpty(extension))
            {
                return fileName;
            }
            // The extension is accepted with or without its dot and matched case-insensitively:
            // ("report.PDF", ".pdf") comes back unchanged, and ("report", "pdf") becomes
            // report.pdf. A null or empty extension returns fileName untouched, even when fileName
            // is null.
            string ext = "." + extension.TrimStart('.');
            return (fileName ?? string.Empty).EndsWith(ext, StringComparison.OrdinalIgnoreCase) ? fileName : fileName + ext;
        }

        /// <summary>The extension without its dot, or empty.</summary>
        public static string GetExtensionFromFileName(string fileName)
        {
            // Only the last extension counts, so archive.tar.gz gives gz.
            return Path.GetExtension(fileName ?? string.Empty).TrimStart('.');
        }

        public static string ReplaceInvalidCharactersInFileName(string fileName, char replacement = '_')
        {
            if (fileName == null)
            {
                return null;
            }
            // The platform's list is widened with these characters, so they are replaced even
            // where the platform allows them; for example, "a:b?.txt" becomes a_b_.txt.
            char[] invalid = Path.GetInvalidFileNameChars().Concat(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }).ToArray();
            return new string(fileName.Select(c => invalid.Contains(c) ? replacement : c).ToArray());
        }
    }
}
