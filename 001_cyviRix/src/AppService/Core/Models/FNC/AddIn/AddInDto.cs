/*
 * Lists add-in type ids as a sequence of Guids.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.FNC.AddIn
{
    public class AddInDto
    {
        public IEnumerable<Guid> AddInTypeUid { get; set; }
    }
}
