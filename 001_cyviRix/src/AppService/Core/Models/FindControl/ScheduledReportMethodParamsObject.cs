/*
 * Carries inputs for a scheduled report: the report and filter Guids, the recipient Guids and an
 * output form type string.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.FindControl
{
    public class ScheduledReportMethodParamsObject
    {
        public string OutputFormType { get; set; }
        public List<Guid> RecipientUids { get; set; }
        public Guid ReportUid { get; set; }
        public Guid UiFilterUid { get; set; }
    }
}
