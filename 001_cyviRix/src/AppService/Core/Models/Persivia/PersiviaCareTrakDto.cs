/*
 * Carries one visit uid, held as a string and not a Guid.
 */
using System;

namespace AppService.Core.Models.Persivia
{
    public class PersiviaCareTrakDto
    {
        public string VisitUid { get; set; }
    }
}
