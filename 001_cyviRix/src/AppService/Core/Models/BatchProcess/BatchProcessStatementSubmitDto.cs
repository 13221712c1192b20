/*
 * Submits chosen details of one batch process by Guid, with a portal-only flag and a flag that
 * overrides it in the submit.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.BatchProcess
{
    public class BatchProcessStatementSubmitDto
    {
        public List<Guid> BatchProcessDetailUids { get; set; }
        public Guid BatchProcessUid { get; set; }
        public bool IncludePortalOnly { get; set; }
        public bool OverideIncludePortalOnlyInSubmit { get; set; }
    }
}
