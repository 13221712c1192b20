using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using cyviRix.FrameworkBO.Services.Financials.Interfaces;

namespace cyviRix.FrameworkBO.Services.Financials.Models.EdiDocuments
{
    /// <summary>
    /// A health care claim status response (X12 277) read from its text: the trace number the 276 sent (BHT03,
    /// else the claim's TRN02), the response date (BHT04) and one detail per claim status (STC) segment, whose
    /// message the caller's lookup builds from the amounts and the category and status codes.
    /// </summary>
    public class Edi277Document : IEmedixResponse
    {
        /// <summary>Claim status categories that report the claim rejected or not found (the E categories are errors too).</summary>
        static readonly string[] RejectedCategories = { "A3", "A4", "A6", "A7", "A8" };

        public string SuperbillExternalId { get; private set; }
        public string ResponseStatus { get; private set; }
        public string ResponseDate { get; private set; }
        public IEmedixResponseDetail[] ResponseDetails { get; private set; }

        /// <summary>
        /// Null when the content holds no 277 transaction. <paramref name="describeStatus"/> takes the total claim charge,
        /// the payment amount, the category code and the status code and returns the detail's message.
        /// </summary>
        public static IEmedixResponse BuildDocumentFromContent(string content, Func<string, string, string, string, string> describeStatus)
        {
            if (string.IsNullOrWhiteSpace(content) || !content.StartsWith("ISA") || content.Length < 106)
                return null;

            char elementSeparator = content[3];
            char componentSeparator = content[104];
            char segmentTerminator = content[105];
            var segments = content.Split(segmentTerminator)
                .Select(s => s.Trim('\r', '\n', ' '))
                .Where(s => s.Length > 0)
                .Select(s => s.Split(elementSeparator))
                .ToList();
            if (!segments.Any(s => s[0] == "ST" && Element(s, 1) == "277"))
                return null;

            var document = new Edi277Document();
            var bht = segments.FirstOrDefault(s => s[0] == "BHT");
            document.SuperbillExternalId = Element(bht, 3);
            // BHT04 is CCYYMMDD; the date is handed on as yyyy-MM-dd, which the report readers parse.
            document.ResponseDate = DateTime.TryParseExact(Element(bht, 4), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)
                ? date.ToString("yyyy-MM-dd") : Element(bht, 4);
            if (string.IsNullOrEmpty(document.SuperbillExternalId))
                document.SuperbillExternalId = Element(segments.LastOrDefault(s => s[0] == "TRN"), 2);

            var details = new List<IEmedixResponseDetail>();
            for (int i = 0; i < segments.Count; i++)
            {
                var segment = segments[i];
                if (segment[0] != "STC")
                    continue;
                var codes = Element(segment, 1).Split(componentSeparator);
                var category = codes[0];
                var status = codes.Length > 1 ? codes[1] : string.Empty;
                if (document.ResponseStatus == null)
                    document.ResponseStatus = category;
                var detail = new Detail { DetailMsg = describeStatus(Element(segment, 4), Element(segment, 5), category, status) };
                if (RejectedCategories.Contains(category) || category.StartsWith("E"))
                {
                    detail.ErrorCode = category;
                    detail.ErrorSeg = "STC";
                    detail.ErrorData = Element(segment, 1);
                    detail.ErrorSegIndex = i + 1;
                }
                details.Add(detail);
            }
            document.ResponseDetails = details.ToArray();
            return document;
        }

        static string Element(string[] segment, int index)
        {
            return segment != null && segment.Length > index ? segment[index] : string.Empty;
        }

        class Detail : IEmedixResponseDetail
        {
            public string DetailMsg { get; set; }
            public string ErrorCode { get; set; }
            public string ErrorComponent { get; set; }
            public string ErrorData { get; set; }
            public string ErrorField { get; set; }
            public string ErrorLoop { get; set; }
            public string ErrorSeg { get; set; }
            public int? ErrorSegIndex { get; set; }
            public int? SegLineNbr { get; set; }
        }
    }
}
