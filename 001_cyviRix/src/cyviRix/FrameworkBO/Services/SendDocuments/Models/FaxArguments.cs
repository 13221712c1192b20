/*
 * Fax send settings: the number, cover sheet, service site and two free-form parameter strings.
 * The number starts as an empty string rather than null.
 */
using System;

namespace cyviRix.FrameworkBO.Services.SendDocuments.Models
{
    public class FaxArguments
    {
        public FaxArguments()
        {
            FaxNumber = string.Empty;
        }

        public string FaxNumber { get; set; }

        public Guid CoverSheetUid { get; set; }

        public Guid ServiceSiteUid { get; set; }

        public string Parameters { get; set; }

        public string Parameters2 { get; set; }
    }
}
