/*
 * Maps a data formatter row. It holds a name, a field definition, a root object type and the
 * assembly-qualified name of a content source, all as strings. The factory binds the type to an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListDataFormatter : EntityObject
    {
        public string ContentSourceAssemblyQualifiedName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid DataFormatterUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string FieldDefinition { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string RootObjectType { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListDataFormatterFactory : ObjectFactory<ListDataFormatter>
    {
        public ListDataFormatterFactory(ObjectContext context) : base(context) { }
    }
}
