using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListFormattingTemplate : EntityObject
    {
        public Guid ListFormattingTemplateUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid FormattingTemplateUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid HeaderTemplateUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PageNumberLocation { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PageNumberStyle { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool QualifiesAsClinicalSummary { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool RequireAudit { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string RootObjectType { get { return GetValue<string>(); } set { SetValue(value); } }
        public string SuppressLogo { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Template { get { return GetValue<string>(); } set { SetValue(value); } }
        public string TemplateParameters { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListFormattingTemplateFactory : ObjectFactory<ListFormattingTemplate>
    {
        public ListFormattingTemplateFactory(ObjectContext context) : base(context) { }
    }
}
