using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using cyviRix.Prm.BusinessObject.NonEntityObjects.NameFormat;

namespace FrameworkBO.Util.NameFormat
{
    /// <summary>
    /// Builds a name (of a file, a document) from a name format template and the object it names:
    /// each part is read from the object by its property path, formatted, cleared of characters a file
    /// name can't hold, and the non-empty parts are joined by the template's separator.
    /// </summary>
    public class NameFormatTemplateFormatter
    {
        private static readonly Regex invalid = new Regex("[" + Regex.Escape(new string(System.IO.Path.GetInvalidFileNameChars())) + ".,]");

        public string Format(object source, NameFormatTemplateProperties templateProperties)
        {
            var parts = new List<string>();
            foreach (NameFormatTemplatePart part in templateProperties.Parts)
            {
                string text = FormatPart(source, part);
                if (!string.IsNullOrEmpty(text))
                {
                    parts.Add(invalid.Replace(text, "").Trim());
                }
            }
            return string.Join(templateProperties.Separator ?? string.Empty, parts);
        }

        private static string FormatPart(object source, NameFormatTemplatePart part)
        {
            if (string.IsNullOrEmpty(part.Property))
            {
                return part.Text;
            }
            object value = part.Property == "Now" ? DateTime.Now : ReadPath(source, part.Property);
            var formattable = value as IFormattable;
            return formattable != null && !string.IsNullOrEmpty(part.Format) ? formattable.ToString(part.Format, null) : value?.ToString();
        }

        private static object ReadPath(object source, string path)
        {
            object value = source;
            foreach (string name in path.Split('.'))
            {
                if (value == null)
                {
                    return null;
                }
                PropertyInfo property = value.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
                if (property == null)
                {
                    return null;
                }
                value = property.GetValue(value, null);
            }
            return value;
        }
    }
}
