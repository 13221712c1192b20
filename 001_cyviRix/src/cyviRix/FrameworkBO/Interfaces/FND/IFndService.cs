/*
 * Visit lookups for a patient: a default Visit, recent incomplete visits, and a check for visits
 * attached to an appointment.
 */
using cyviRix.Framework.Context;
using cyviRix.Prm.BusinessObject;
using System;
using System.Collections.Generic;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces.FND
{
    public interface IFndService
    {
        Visit GetDefaultVisit(ObjectContext objectContext, Guid patientId);
        /// <summary>
        /// Takes restricted visit Guids, a within-24-hours flag, a limit, an optional appointment
        /// Guid and a DateTime.
        /// </summary>
        IEntityObjectList<Visit> GetRecentIncompleteVisits(ObjectContext objectContext, Guid patientId, List<Guid> restrictedVisitUids, bool within24Hours, int limit, Guid? appointmentId, DateTime dateTime);
        bool CheckForVisitsAttachedToAppointments(ObjectContext objectContext, Guid patientId, Guid appointmentId);
    }
}
