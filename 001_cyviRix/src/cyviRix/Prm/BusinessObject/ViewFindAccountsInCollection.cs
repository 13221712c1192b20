/*
 * Entity object for an account found in collections. It holds the account name, the person's name
 * parts and medical record number, the person's balance and the oldest superbill date to enter
 * collections, with a factory for lookups.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindAccountsInCollection : EntityObject
    {
        /// <summary>
        /// Prefix, FirstName, MiddleName, LastName and Suffix stay separate, and nothing here
        /// composes a full name from them.
        /// </summary>
        public string AccountName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string FirstName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string LastName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string MedicalRecordNumber { get { return GetValue<string>(); } set { SetValue(value); } }
        public string MiddleName { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// This is a plain DateTime and PersonBalance is a decimal, so neither can read as null.
        /// </summary>
        public DateTime OldestSuperbillDateEnteredCollections { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public decimal PersonBalance { get { return GetValue<decimal>(); } set { SetValue(value); } }
        public string Prefix { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Suffix { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ViewFindAccountsInCollectionFactory : ObjectFactory<ViewFindAccountsInCollection>
    {
        public ViewFindAccountsInCollectionFactory(ObjectContext context) : base(context) { }
    }
}
