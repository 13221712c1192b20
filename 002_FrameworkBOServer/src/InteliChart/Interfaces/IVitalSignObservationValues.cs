/*
 * Builds a list of VitalSignObservationDto for one observation order Guid, reading through the
 * supplied ObjectContext.
 */
using FrameworkBO.Server.InteliChart.Models;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public interface IVitalSignObservationValues
    {
        List<VitalSignObservationDto> SetVitalSignObservationValues(ObjectContext context, Guid observationOrderUid);
    }
}
