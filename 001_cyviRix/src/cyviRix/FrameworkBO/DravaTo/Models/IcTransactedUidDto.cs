/*
 * Holds one optional Guid UID, which is null when none is set.
 */
using System;

using cyviRix.FrameworkBO.InteliChart.Messages;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace cyviRix.FrameworkBO.DravaTo.Models
{
    public class IcTransactedUidDto
    {
        public Guid? UID { get; set; }
    }
}
