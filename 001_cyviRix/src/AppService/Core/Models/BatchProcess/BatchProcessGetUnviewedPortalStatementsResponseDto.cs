/*
 * Returns the statements found as a list of submit items.
 */
using System.Collections.Generic;

namespace AppService.Core.Models.BatchProcess
{
    public class BatchProcessGetUnviewedPortalStatementsResponseDto
    {
        public List<BatchProcessStatementSubmitDto> SubmitDtos { get; set; }
    }
}
