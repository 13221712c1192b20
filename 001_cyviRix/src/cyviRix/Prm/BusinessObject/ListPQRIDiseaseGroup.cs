/*
 * Maps a PQRI disease group row, a key and a name, which ListPQRIMeasure rows reference through
 * their PQRIDiseaseGroupUid column. The factory creates and finds these rows.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListPQRIDiseaseGroup : EntityObject
    {
        public Guid PQRIDiseaseGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListPQRIDiseaseGroupFactory : ObjectFactory<ListPQRIDiseaseGroup>
    {
        public ListPQRIDiseaseGroupFactory(ObjectContext context) : base(context) { }
    }
}
