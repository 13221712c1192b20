/*
 * Holds one superbill row for the collection search, with the patient's name parts, service dates
 * and balance. SuperbillBalance can be read either as decimal or as decimal?.
 * ViewFindSuperbillsInCollectionFactory creates rows in an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindSuperbillsInCollection : EntityObject
    {
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string FirstName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string LastName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string MedicalRecordNumber { get { return GetValue<string>(); } set { SetValue(value); } }
        public string MiddleName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Prefix { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// ServiceDateStart and ServiceDateEnd are non-nullable DateTime. A row cannot express an
        /// open-ended range through these properties.
        /// </summary>
        public DateTime ServiceDateEnd { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public DateTime ServiceDateStart { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string Suffix { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// This is the non-nullable view of the balance. Use SuperbillBalanceNull when a missing
        /// balance must be told apart from zero.
        /// </summary>
        public decimal SuperbillBalance { get { return GetValue<decimal>(); } set { SetValue(value); } }
        /// <summary>
        /// Passes the key "SuperbillBalance" explicitly, so it reads and writes the same stored
        /// value as SuperbillBalance but typed as decimal?. Setting null here clears that value for
        /// both accessors.
        /// </summary>
        public decimal? SuperbillBalanceNull { get { return GetValue<decimal?>("SuperbillBalance"); } set { SetValue(value, "SuperbillBalance"); } }
    }

    public class ViewFindSuperbillsInCollectionFactory : ObjectFactory<ViewFindSuperbillsInCollection>
    {
        public ViewFindSuperbillsInCollectionFactory(ObjectContext context) : base(context) { }
    }
}
