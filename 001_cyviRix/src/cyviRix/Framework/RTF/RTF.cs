using System;
using System.Text;
using System.Text.RegularExpressions;

namespace cyviRix.Framework.RTF
{
    /// <summary>Plain text to RTF and back (the text of notes and instructions stored as RTF).</summary>
    public static class RTF
    {
        private static readonly Regex Token = new Regex(@"\\([a-z]{1,32})(-?\d{1,10})?[ ]?|\\'([0-9a-f]{2})|\\([^a-z])|([{}])|[\r\n]+|(.)", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>Destinations whose content is no document text (font and colour tables, pictures, ...).</summary>
        private static readonly Regex SkippedDestination = new Regex("^(fonttbl|colortbl|stylesheet|info|pict|object|header|footer|headerl|headerr|footerl|footerr|themedata|colorschememapping|datastore|latentstyles|listtable|listoverridetable|rsidtbl|generator|xmlnstbl|mmathPr)$");

        private static readonly Regex InkGroup = new Regex(@"\{\\\*\\prmink\s+(?<uid>[0-9a-fA-F-]{36})\s+(?<ink>[A-Za-z0-9+/=\s]*)\}");

        /// <summary>
        /// Reads the handwriting a note keeps in its RTF: the hidden group {\*\prmink graphic-note-uid base64-ink}.
        /// embeddedValueData is the RTF with that group taken out (the typed part of the note). False when the RTF
        /// carries no ink.
        /// </summary>
        public static bool GetInkFromRtf(string rtf, ref byte[] ink, ref Guid graphicNoteUid, ref string embeddedValueData)
        {
            Match match = rtf == null ? Match.Empty : InkGroup.Match(rtf);
            if (!match.Success)
            {
                return false;
            }
            try
            {
                ink = Convert.FromBase64String(Regex.Replace(match.Groups["ink"].Value, @"\s", ""));
            }
            catch (FormatException)
            {
                return false;
            }
            graphicNoteUid = new Guid(match.Groups["uid"].Value);
            string rest = rtf.Remove(match.Index, match.Length);
            embeddedValueData = Rtf2Text(rest).Trim().Length == 0 ? null : rest;
            return true;
        }

        /// <summary>Whether the text is an RTF document (starts with "{\rtf").</summary>
        public static bool IsRtf(string text)
        {
            return text != null && text.TrimStart().StartsWith(@"{\rtf");
        }

        /// <summary>A one-paragraph-per-line RTF document of the text; \, { and } and non-ASCII characters escaped.</summary>
        public static string Text2Rtf(string text)
        {
            StringBuilder rtf = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\f0\fs20 ");
            foreach (char c in text ?? string.Empty)
            {
                if (c == '\\' || c == '{' || c == '}') rtf.Append('\\').Append(c);
                else if (c == '\n') rtf.Append(@"\par ");
                else if (c == '\t') rtf.Append(@"\tab ");
                else if (c == '\r') continue;
                else if (c > 127) rtf.Append(@"\u").Append((int)(short)c).Append('?');
                else rtf.Append(c);
            }
            return rtf.Append('}').ToString();
        }

        /// <summary>The document's text: paragraphs and line breaks as new lines, tabs as tabs, formatting dropped.</summary>
        public static string Rtf2Text(string rtf)
        {
            if (rtf == null || !rtf.TrimStart().StartsWith(@"{\rtf"))
            {
                return rtf;
            }
            StringBuilder text = new StringBuilder();
            int depth = 0, skipDepth = int.MaxValue, ucSkip = 1, pendingSkip = 0;
            bool groupStart = false;
            foreach (Match m in Token.Matches(rtf))
            {
                string word = m.Groups[1].Value, brace = m.Groups[5].Value;
                bool skipping = depth >= skipDepth;
                if (brace == "{") { depth++; groupStart = true; continue; }
                if (brace == "}") { if (depth-- <= skipDepth) skipDepth = int.MaxValue; groupStart = false; continue; }
                bool wasGroupStart = groupStart;
                groupStart = false;
                if (m.Groups[4].Success && m.Groups[4].Value == "*") { if (wasGroupStart) skipDepth = System.Math.Min(skipDepth, depth); continue; }
                if (word.Length > 0)
                {
                    if (wasGroupStart && SkippedDestination.IsMatch(word)) { skipDepth = System.Math.Min(skipDepth, depth); continue; }
                    if (skipping) continue;
                    if (word == "par" || word == "line" || word == "row") text.Append("\r\n");
                    else if (word == "tab" || word == "cell") text.Append('\t');
                    else if (word == "uc") ucSkip = int.Parse(m.Groups[2].Value);
                    else if (word == "u") { text.Append((char)(ushort)short.Parse(m.Groups[2].Value)); pendingSkip = ucSkip; }
                    continue;
                }
                if (skipping || m.Value.StartsWith("\r") || m.Value.StartsWith("\n")) continue;
                if (pendingSkip > 0) { pendingSkip--; continue; }
                if (m.Groups[3].Success) text.Append(Encoding.GetEncoding(1252).GetString(new[] { System.Convert.ToByte(m.Groups[3].Value, 16) }));
                else if (m.Groups[4].Success) text.Append(m.Groups[4].Value == "~" ? " " : m.Groups[4].Value);
                else text.Append(m.Groups[6].Value);
            }
            return text.ToString();
        }
    }
}
