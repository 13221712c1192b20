using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListDisease : EntityObject
    {
        public Guid DiseaseUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>True for a row created in this context and not saved yet (the reconciliation trackers delete only those).</summary>
        public bool IsCreated { get { return Row.RowState == System.Data.DataRowState.Added; } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public string SnomedConceptID { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListDiseaseFactory : ObjectFactory<ListDisease>
    {
        public ListDiseaseFactory(ObjectContext context) : base(context) { }
    }
}
