/*
 * Wraps only the Guid of a problem status.
 */
using System;

namespace AppService.Core.Models.FND.ActiveProblem
{
    public class ProblemStatusItemDto
    {
        public Guid ProblemStatusId { get; set; }
    }
}
