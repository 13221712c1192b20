/*
 * Asks to delete one active problem by key, with a reason.
 */
using System;

namespace AppService.Core.Models.FND.ActiveProblem
{
    public class ActiveProblemDeleteItemDto
    {
        public Guid Pk { get; set; }
        public string ReasonForDelete { get; set; }
    }
}
