/*
 * Contract for an editor that holds query filter parameters and navigates from a root object and
 * id along a query specification to a list of matching ids, given restricted patient information.
 */
using cyviRix.FrameworkBO.Util.ChartAccess;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Util
{
    public interface IQueryFilterEditor
    {
        String Parameters
        {
            get; set;
        }

        List<String> OpenRoads
        {
            get;
        }


        bool AnyItemsRestricted
        {
            get;
        }

        List<Guid> Navigate(ObjectContext context, string fromRootObject, Guid fromUid, string querySpecification, RestrictedPatient restrictedPatientInfo);
    }
}
