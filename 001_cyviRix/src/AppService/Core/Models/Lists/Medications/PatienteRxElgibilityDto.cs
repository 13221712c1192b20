/*
 * Holds a single Guid, PatienteRxElgibilityUid.
 */
using System;

namespace AppService.Core.Models.Lists.Medications
{
    public class PatienteRxElgibilityDto
    {
        public Guid PatienteRxElgibilityUid { get; set; }
    }
}
