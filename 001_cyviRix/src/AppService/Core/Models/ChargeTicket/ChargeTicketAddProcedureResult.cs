/*
 * Outcome of adding procedures to a charge ticket: codes, Guids and messages for SO and SP items
 * added, error texts, and flags for changed immunizations and drug screening; every list starts
 * empty so callers append without null checks.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.ChargeTicket
{
    public class ChargeTicketAddProcedureResult
    {
        public List<string> AddedSOCodes { get; set; } = new List<string>();
        public List<Guid> AddedSOIds { get; set; } = new List<Guid>();
        public List<string> AddedSPCodes { get; set; } = new List<string>();
        public List<Guid> AddedSPIds { get; set; } = new List<Guid>();
        public List<string> Errors { get; set; } = new List<string>();
        public bool ImmunizationsChanged { get; set; }
        public List<string> SOsAddedMessages { get; set; } = new List<string>();
        public List<string> SPsAddedMessages { get; set; } = new List<string>();
        public bool ShouldRunDrugScreening { get; set; }
    }
}
