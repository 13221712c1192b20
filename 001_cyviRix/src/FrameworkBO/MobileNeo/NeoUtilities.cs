/*
 * Builds SQL IN-list text from Guids, e.g. two ids give " IN ('id1','id2')" and none give " IN
 * ('')".
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FrameworkBO.MobileNeo
{
    public static class NeoUtilities
    {       
        public static string ToInClause(this IEnumerable<Guid> ids)
        {
            return " IN ('" + string.Join("','", ids) + "')";
        }
    }
}
