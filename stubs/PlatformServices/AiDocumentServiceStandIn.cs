// Stand-in for the platform's AI document service (an outside service that reads a document with a language model):
// on 127.0.0.1 (product parameters AIServicesApi.BaseUrl and AI.DocumentLinking.Url point at it), it takes a PDF
// posted as a multipart form (File, SystemPrompt, ...) with a bearer token the identity server's stand-in gave out,
// and answers a completion whose Result is the document summary the product asks for. No model is rebuilt: it reads
// the text lines of the PDF's pages (iTextSharp), takes as category the first of the system prompt's
// "Name [description]" categories whose name the text holds, and the patient, date of birth and recipient from the lines
// labelled "Patient:", "DOB:" and "To:"; the confidence is 100 when both a category and a patient are found, else 0.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using iTextSharp.text.pdf;

namespace Stubs.PlatformServices
{
    public sealed class AiDocumentServiceStandIn : LoopbackJsonServer
    {
        private static readonly Encoding Bytes = Encoding.GetEncoding(28591);
        private readonly IdentityServerStandIn _identity;
        private readonly string _path;
        private readonly List<string> _fileNames = new List<string>();

        /// <summary>Serves the document service at BaseUrl + path.</summary>
        public AiDocumentServiceStandIn(IdentityServerStandIn identity, string path) : base("AiDocumentService")
        {
            _identity = identity;
            _path = path.Trim('/');
        }

        /// <summary>The file names of the documents read.</summary>
        public IList<string> FileNames { get { lock (_fileNames) return _fileNames.ToList(); } }

        protected override void Answer(HttpListenerContext context, string path, byte[] body)
        {
            if (!_identity.IsValidToken(Bearer(context.Request)))
            {
                Reply(context, 401, "{\"message\":\"Unauthorized\"}");
                return;
            }
            if (path != _path || context.Request.HttpMethod != "POST")
            {
                Reply(context, 404, "{\"message\":\"Not found\"}");
                return;
            }
            var boundary = Regex.Match(context.Request.ContentType ?? string.Empty, "boundary=\"?([^\";]+)\"?").Groups[1].Value;
            var parts = Parts(Bytes.GetString(body), boundary);
            if (!parts.TryGetValue("File", out var file) || !parts.TryGetValue("SystemPrompt", out var prompt))
            {
                Reply(context, 400, "{\"message\":\"File and SystemPrompt are required\"}");
                return;
            }
            lock (_fileNames) _fileNames.Add(file.FileName);
            var lines = TextLines(Bytes.GetBytes(file.Content));
            var category = Category(Encoding.UTF8.GetString(Bytes.GetBytes(prompt.Content)), lines);
            var patient = Label(lines, "Patient:")?.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var recipient = Label(lines, "To:")?.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var summary = "{\"Category\":" + Quote(category) + ",\"Confidence\":" + (category != null && patient != null ? 100 : 0) +
                ",\"Patients\":" + (patient == null ? "[]" : "[{\"FirstName\":" + Quote(patient.Length > 1 ? patient[0] : null) +
                    ",\"LastName\":" + Quote(patient.Last()) + ",\"DateOfBirth\":" + Quote(Label(lines, "DOB:")) + "}]") +
                ",\"Recipient\":" + (recipient == null ? "null" : "{\"FirstName\":" + Quote(recipient.First()) + ",\"LastName\":" + Quote(recipient.Last()) + "}") +
                ",\"SummaryText\":" + Quote(string.Join(" ", lines)) + ",\"HasMultiplePatients\":false}";
            var words = lines.Sum(l => l.Split(' ').Length);
            Reply(context, 200, "{\"Result\":" + Quote(summary) + ",\"FinishReason\":\"stop\",\"TokenUtilization\":{\"TotalTokens\":" + (words + summary.Length / 4) +
                ",\"PromptTokens\":" + words + ",\"CompletionTokens\":" + summary.Length / 4 + "}}");
        }

        /// <summary>
        /// The first of the prompt's "Name [description]" categories that a line holds; a name is the longest run of
        /// words before its "[" (after the previous category) that the text holds.
        /// </summary>
        private static string Category(string prompt, List<string> lines)
        {
            foreach (Match entry in Regex.Matches(prompt, @"(?:^|\]|,)([^\[\],]*)\["))
            {
                var words = entry.Groups[1].Value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                for (var first = 0; first < words.Length; first++)
                {
                    var name = string.Join(" ", words.Skip(first));
                    if (lines.Any(l => l.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0))
                        return name;
                }
            }
            return null;
        }

        private static string Label(IEnumerable<string> lines, string label)
        {
            return lines.Where(l => l.StartsWith(label, StringComparison.OrdinalIgnoreCase)).Select(l => l.Substring(label.Length).Trim()).FirstOrDefault();
        }

        /// <summary>The parts of a multipart form by name: file name and content (bytes as Latin-1 text).</summary>
        private static Dictionary<string, (string FileName, string Content)> Parts(string body, string boundary)
        {
            var parts = new Dictionary<string, (string, string)>();
            foreach (var part in body.Split(new[] { "--" + boundary }, StringSplitOptions.None))
            {
                var split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (split < 0)
                    continue;
                var headers = part.Substring(0, split);
                var name = Regex.Match(headers, "name=\"?([^\";\r\n]+)\"?");
                if (!name.Success)
                    continue;
                var content = part.Substring(split + 4);
                if (content.EndsWith("\r\n"))
                    content = content.Substring(0, content.Length - 2);
                parts[name.Groups[1].Value] = (Regex.Match(headers, "filename=\"?([^\";\r\n]+)\"?").Groups[1].Value, content);
            }
            return parts;
        }

        /// <summary>The strings the pages show, one line per text operator.</summary>
        private static List<string> TextLines(byte[] pdf)
        {
            var lines = new List<string>();
            var reader = new PdfReader(pdf);
            for (var page = 1; page <= reader.NumberOfPages; page++)
            {
                var content = Bytes.GetString(reader.GetPageContent(page));
                foreach (Match shown in Regex.Matches(content, @"\(((?:\\.|[^\\)])*)\)\s*Tj|\[((?:\\.|[^\]])*)\]\s*TJ"))
                {
                    var text = shown.Groups[1].Success
                        ? shown.Groups[1].Value
                        : string.Concat(Regex.Matches(shown.Groups[2].Value, @"\(((?:\\.|[^\\)])*)\)").Cast<Match>().Select(m => m.Groups[1].Value));
                    text = Regex.Replace(text, @"\\(.)", "$1").Trim();
                    if (text.Length > 0)
                        lines.Add(text);
                }
            }
            reader.Close();
            return lines;
        }
    }
}
