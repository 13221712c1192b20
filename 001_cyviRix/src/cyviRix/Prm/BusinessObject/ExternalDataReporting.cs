/*
 * Entity storing XML data under a ReportInstanceUid together with an InsertSequence number, with a
 * factory bound to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ExternalDataReporting : EntityObject
    {
        public int InsertSequence { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid ReportInstanceUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string XmlData { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ExternalDataReportingFactory : ObjectFactory<ExternalDataReporting>
    {
        public ExternalDataReportingFactory(ObjectContext context) : base(context) { }
    }
}
