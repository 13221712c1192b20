using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ErrorReport : EntityObject
    {
        public string ComputerName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Message { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Report { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Text { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Version { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ErrorReportFactory : ObjectFactory<ErrorReport>
    {
        public ErrorReportFactory(ObjectContext context) : base(context) { }
    }
}
