/*
 * A bare history utility for device rows. It forwards owner, visit, date, context and restricted
 * visits to the base and adds nothing, so all reading and versioning comes from HistoryUtility.
 */
using System;
using System.Collections.Generic;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.PatientHistory
{
    /// <summary>A patient's implantable-device history (PatientMedicalDeviceHistory rows, one group per device).</summary>
    public class MedicalDeviceHistoryUtility : HistoryUtility<PatientMedicalDeviceHistory>
    {
        public MedicalDeviceHistoryUtility(Guid ownerUid, string ownerColumn, Guid visitUid, NeoDate asOfDate, ObjectContext objectContext, IEnumerable<Guid> restrictedVisitUids)
            : base(ownerUid, ownerColumn, visitUid, asOfDate, objectContext, restrictedVisitUids)
        {
        }
    }
}
