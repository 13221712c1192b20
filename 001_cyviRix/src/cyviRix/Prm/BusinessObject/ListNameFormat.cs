/*
 * Maps a name format row: a key and a TemplateProperties string that this class stores without
 * parsing. A factory creates and finds such rows in a context.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListNameFormat : EntityObject
    {
        public Guid ListNameFormatUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string TemplateProperties { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListNameFormatFactory : ObjectFactory<ListNameFormat>
    {
        public ListNameFormatFactory(ObjectContext context) : base(context) { }
    }
}
