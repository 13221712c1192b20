/*
 * Declares a report entity with no properties of its own, plus a factory that makes it within an
 * object context.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class FindScheduledReport : EntityObject
    {
    }

    public class FindScheduledReportFactory : ObjectFactory<FindScheduledReport>
    {
        public FindScheduledReportFactory(ObjectContext context) : base(context) { }
    }
}
