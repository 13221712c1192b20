/*
 * Maps a laboratory-order row that points to a laboratory, with a factory bound to an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListLaboratoryOrder : EntityObject
    {
        public Guid LaboratoryOrderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid LaboratoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Resolves the LaboratoryUid key into a ListLaboratory object; setting it goes through
        /// SetRelatedObject with that column name.
        /// </summary>
        public ListLaboratory Laboratory { get { return GetRelatedObject<ListLaboratory>("LaboratoryUid"); } set { SetRelatedObject("LaboratoryUid", value); } }
    }

    public class ListLaboratoryOrderFactory : ObjectFactory<ListLaboratoryOrder>
    {
        public ListLaboratoryOrderFactory(ObjectContext context) : base(context) { }
    }
}
