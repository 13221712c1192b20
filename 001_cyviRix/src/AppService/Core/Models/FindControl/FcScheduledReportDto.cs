using System;
using System.Collections.Generic;

namespace AppService.Core.Models.FindControl
{
    public class FcScheduledReportDto
    {
        public string Id { get; set; }
        public string MethodParamsOutputFormType { get; set; }
        public List<Guid> MethodParamsRecipientUids { get; set; }
        public string MethodParamsReportUid { get; set; }
        public Guid MethodParamsUiFilterUid { get; set; }
    }
}
